using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Selvinex.IO;
using Selvinex.Common;

namespace Selvinex.SMP
{
    /// <summary>
    /// Class for establishing communication with SMP-modules via TCP/IP.
    /// </summary>
    public class TcpSocket : FlowSocket
    {
        /// <param name="port">TCP-port to be used to exchange SMP-packets.</param>
        public TcpSocket(TcpPort port) : base(port) { }

        protected override void QueryCommand(RequestMessage request, out ResponseMessage response)
        {
            Send(request);

            // Waits for the request's processing time, but never less than two seconds.
            DateTime expiration = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, 2000));

            while (expiration > DateTime.Now)
            {
                // Responses that do not match the request are dropped, and the loop waits for the
                // matching one.
                if (Receive(out response) && request.CanTrigger(response)) return;
                Thread.Sleep(0);
            }

            response = null;
        }

        protected override byte[] SearchMembers(SmpCmdCode command)
        {
            List<byte> addresses = new List<byte>();
            // Stale buffered data is discarded so it cannot be mistaken for replies to the search.
            charge = 0;

            // Sends the command to every one of the 256 possible addresses, then collects all
            // replies together.
            for (int ii = 0; ii < 0x100; ii++)
                (Port as TcpPort).Send(Smp.SerializeMessage(new RequestMessage((byte)ii, command)));

            // One fixed second is allowed for all modules to answer; later replies are not seen.
            Thread.Sleep(1000);
            byte[] response;

            // Reads only once, so replies beyond one buffer's worth are not counted.
            if ((Port as TcpPort).Receive(buffer.Length, out response))
            {
                Buffer.BlockCopy(response, 0, buffer, 0, response.Length);
                int length = response.Length;
                int extracted;
                ProtocolMessage message;

                while (Smp.DeserializeMessage(buffer, 0, length, out extracted, out message))
                {
                    extracted += message.Data.Length + 6;
                    Buffer.BlockCopy(buffer, extracted, buffer, 0, length -= extracted);
                    // Each address is listed once even if a module answers more than once.
                    if (message is ResponseMessage && !addresses.Contains(message.Address)) addresses.Add(message.Address);
                }
            }

            // Sorted so callers get addresses in ascending order whatever the reply order was.
            addresses.Sort();
            return addresses.ToArray();
        }
    }
}
