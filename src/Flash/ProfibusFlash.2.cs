using System;
using System.Linq;
using System.Text;
using System.Threading;

using Selvinex.Common;
using Selvinex.IO;
using Selvinex.Wrapping;

namespace Selvinex.Flash
{
    /// <summary>
    /// Implementation of the flash protocol for the SELVINEX BLC1 box
    /// </summary>
    public class ProfibusFlash : FlashProtocol
    {
        #region Properties

        /// <summary>
        /// Get Profibus slave address
        /// </summary>
        public byte Address { get; private set; }

        #endregion
        #region Protected

        /// <summary>
        /// Send data to current opened port.
        /// </summary>
        /// <param name="data">Data to send.</param>
        protected override void SendData(byte[] data)
        {
            // Check
            foreach (ProfibusPortSlave slave in (Port as ProfibusPort).Slaves)
            {
                // Select slave by address
                if (slave.Address == Address)
                {
                    // Iterate with message step size
                    int length = data.Length;
                    // Each frame carries OutputLength - 2 payload bytes, zero padded, plus a
                    // 2-byte counter at its end. For example, OutputLength 8 with 14 data bytes
                    // gives frames of 6, 6 and 2 bytes. The loop runs at least once, so empty data
                    // still sends a counter-only frame. OutputLength must exceed 2 for the payload
                    // to advance.
                    do
                    {
                        // Copy counter
                        byte[] buffer = new byte[slave.OutputLength];
                        int send = Math.Min(length, buffer.Length - 2);
                        Buffer.BlockCopy(data, data.Length - length, buffer, 0, send);
                        // The counter increments before every frame and wraps from 65535 to 0. Its
                        // bytes are written in BitConverter order.
                        Buffer.BlockCopy(BitConverter.GetBytes(counter = (ushort)(counter + 1)), 0, buffer, buffer.Length - 2, 2);

                        // Send data
                        (Port as ProfibusPort).Send(slave, buffer);

                        // Receive data, timeout 1 second
                        DateTime time = DateTime.Now.AddSeconds(1.0);
                        // This polls every millisecond for up to one second for the slave's answer
                        // to this frame.
                        while (!(Port as ProfibusPort).Receive(slave, out buffer) &&
                               time > DateTime.Now)
                        {
                            Thread.Sleep(1);
                        }
                        if (buffer == null)
                        {
                            break;
                        }

                        // Check counter
                        Array.Resize(ref buffer, 6);
                        // Only the first 6 bytes of a reply count, zero padded if shorter. Nonzero
                        // bytes 4-5 end the transfer: the reply is kept for ReceiveData and the
                        // remaining chunks are not sent.
                        if (BitConverter.ToUInt16(buffer, 4) != 0)
                        {
                            // Save as incoming
                            incoming = Bytes.Combine(incoming, buffer);
                            break;
                        }

                        // Decrement size, continue with next round
                        length -= send;
                    }
                    while (length > 0);
                    // Only the first slave with a matching address is used. If no slave matches,
                    // nothing is sent.
                    break;
                }
            }
        }

        /// <summary>
        /// Receive data from current opened port.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if received data, otherwise false.</returns>
        protected override bool ReceiveData(out byte[] data)
        {
            // Initialize
            data = null;

            // Check for cached
            if (incoming != null)
            {
                // Return and clear
                data = Bytes.Extract(incoming, incoming.Length);
                // A cached reply from SendData is handed out once and takes precedence over
                // polling the port.
                incoming = null;
            }
            else
            {
                // Check
                foreach (ProfibusPortSlave slave in (Port as ProfibusPort).Slaves)
                {
                    // Select slave by address
                    if (slave.Address == Address)
                    {
                        // Receive data
                        if (!(Port as ProfibusPort).Receive(slave, out data))
                        {
                            break;
                        }
                        // The reply is normalized to 6 bytes, the same as replies cached by
                        // SendData.
                        Array.Resize(ref data, 6);
                        break;
                    }
                }
            }

            // Return result
            return data != null;
        }

        #endregion
        #region Private

        /// <summary>
        /// Communication counter.
        /// </summary>
        private ushort counter;

        /// <summary>
        /// Incoming bytes.
        /// </summary>
        private byte[] incoming;

        #endregion
        #region Constructor

        /// <summary>
        /// Instance ProfibusFlash.
        /// </summary>
        public ProfibusFlash(ProfibusPort port, byte address)
            : base(port)
        {
            // Save address
            Address = address;
        }

        #endregion
    }

}
