using System;
using System.Linq;
using System.Threading;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.Flash
{
    public class SerialFlash : FlashProtocol
    {
        public SerialFlash(SerialPort port)
            : base(port)
        {
        }

        /// <summary>
        /// Port is set from the SerialPort passed to the constructor, so the cast holds unless Port
        /// is changed elsewhere.
        /// </summary>
        protected override void SendData(byte[] data)
        {
            (Port as SerialPort).Send(data);
        }

        protected override bool ReceiveData(out byte[] data)
        {
            // Reads up to 255 bytes per call.
            return (Port as SerialPort).Receive(255, out data);
        }

        /// <summary>
        /// Sends the first character of "AOTP" so the bootloader can lock its baud rate. Returns
        /// true if the last received byte echoes that character or the reply contains "AOTP". raw
        /// is true only in the second case.
        /// </summary>
        public bool LockAutobaud(out bool raw)
        {
            raw = false;

            SendData(new byte[] { (byte)"AOTP"[0] });

            // Gives the bootloader 100 ms to answer before a single read; a slower reply is
            // reported as false.
            Thread.Sleep(100);

            byte[] receive;
            if (ReceiveData(out receive))
            {
                // Echo check comes first, so a reply that ends with the echoed character never
                // sets raw.
                if (receive[receive.Length - 1] == (byte)"AOTP"[0])
                {
                    // Bootloader did not send "AOTP" back
                    return true;
                }
                else if (Strings.FromNullTerminated(receive).Contains("AOTP"))
                {
                    // Bootloader did send "AOTP" back
                    raw = true;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the bootloader image in chunks of at most 100 bytes and waits for each chunk to be
        /// echoed back in full before the next. Returns false if an echo stalls past the chunk's
        /// transfer time plus 1 s. An empty image still makes one pass with a zero-length chunk.
        /// </summary>
        public bool TransmitBootloader(byte[] bootloader)
        {
            // Transmission optimization (send big chunks)
            int remaining = bootloader.Length;
            do
            {
                // Send 100 bytes maximum
                int block = Math.Min(remaining, 100);
                byte[] data = Bytes.Extract(bootloader, bootloader.Length - remaining, block);

                SendData(data);

                // Mark as done
                remaining -= block;

                // Wait time for transmission of block + 1000ms for the roundtrip to the flash device + transmitted of piggyback into own memory
                DateTime deadline = DateTime.Now.AddMilliseconds((Port as SerialPort).TransferTime(data.Length) + 1000);

                do
                {
                    byte[] piggyback;
                    if (ReceiveData(out piggyback))
                    {
                        // Piggyback
                        block -= piggyback.Length;
                    }
                    else
                    {
                        if (deadline < DateTime.Now)
                        {
                            // Deadline encountered - TBCP not receivable by bootloader
                            return false;
                        }

                        Thread.Sleep(1);
                    }
                }
                while (block > 0);

                // Keep loop working as long as there is something to flash
            }
            while (remaining > 0);

            return true;
        }
    }
}
