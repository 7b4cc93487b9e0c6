/*
 * Sends SMP requests over the TCP port, waits for matching answers, and finds which bus addresses
 * answer. QueryCommand sends one request and then polls Receive until a response the request
 * accepts arrives or the deadline passes. SearchMembers does not use that request-and-wait path.
 * It writes a request to every address through the port, waits once, reads one batch of bytes into
 * the shared buffer and then parses as many messages from it as it can.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Selvinex.IO;

namespace Selvinex.SMP
{
    /// <summary>
    /// Represents a communication interface based on a TCP protocol.
    /// </summary>
    /// <remarks>Selvinex only provides this connection over a specific ethernet-to-serial converter.</remarks>
    public class TcpSocket : FlowSocket
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpSocket"/> class using the specified port.
        /// </summary>
        /// <param name="port">The <see cref="TcpPort"/> object which communicates with the device.</param>
        public TcpSocket(TcpPort port) : base(port) { }

        #endregion

        #region Protected members

        /// <summary>
        /// Provides information on how to communicate with the device.
        /// </summary>
        /// <param name="request">The <see cref="RequestMessage"/> to be sent to the device.</param>
        /// <param name="response">The <see cref="ResponseMessage"/> which was received in response to the <paramref name="request"/>.</param>
        protected override void QueryCommand(RequestMessage request, out ResponseMessage response)
        {
            Send(request);

            // The wait is never shorter than 2000 ms: a Processing of 500 gives 2000 ms, and a
            // Processing of 5000 gives 5000 ms.
            DateTime timeout = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, 2000));

            while (timeout > DateTime.Now)
            {
                // A received message that the request cannot trigger is dropped, and polling goes
                // on until the deadline.
                if (Receive(out response) && request.CanTrigger(response))
                {
                    return;
                }

                // Sleep(0) only gives up the rest of the time slice, so the loop keeps polling
                // without a real pause.
                Thread.Sleep(0);
            }

            // A null response tells the caller that the deadline passed without an accepted
            // answer.
            response = null;
        }
        /// <summary>
        ///  Find all avaible devices
        /// </summary>
        /// <returns>An array of bytes which contains the index where devices are avaible</returns>
        protected override byte[] SearchMembers(SmpCmdCode command)
        {
            List<byte> result = new List<byte>();
            charge = 0;
            // All 256 byte addresses, 0 through 255, are queried before any reply is read.
            for (int i = 0; i < 256; i++)
            {
                (Port as TcpPort).Send(Smp.SerializeMessage(new RequestMessage((byte)i, command)));
            }
            // Replies are read in one go after this fixed one-second pause; anything arriving
            // later is not part of the result.
            Thread.Sleep(1000);
            if ((Port as TcpPort).Receive(buffer.Length, out byte[] charges))
            {
                Buffer.BlockCopy(charges, 0, buffer, 0, charges.Length);
                // Parsing continues as long as DeserializeMessage succeeds on the first i bytes of
                // buffer; i shrinks each time consumed bytes are shifted out.
                for (int i = charges.Length; Smp.DeserializeMessage(buffer, 0, i, out int charged, out ProtocolMessage message);)
                {
                    // The consumed length is the returned offset plus 6 plus the payload length;
                    // the rest of the buffer is moved to the front for the next pass.
                    charged += 6 + message.Data.Length;
                    Buffer.BlockCopy(buffer, charged, buffer, 0, i -= charged);
                    if (message is ResponseMessage)
                    {
                        // An address that answers more than once is listed once.
                        if (!result.Contains(message.Address))
                            result.Add(message.Address);
                    }
                }
            }
            // The returned addresses are in ascending order.
            result.Sort();
            return result.ToArray();
        }

        #endregion

    }
}
