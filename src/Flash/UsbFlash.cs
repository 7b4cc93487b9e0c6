/*
 * Carries the flash protocol over a single USB port, sending data in pieces of at most 8 bytes and
 * reading replies through the port's Receive call.
 */
using Selvinex.Common;
using Selvinex.IO;
using System;
using System.Threading;

namespace Selvinex.Flash
{
    public class UsbFlash : FlashProtocol
    {
        public UsbFlash(SingleUsbPort port) : base(port)
        {
        }

        protected override void SendData(byte[] data)
        {
            var length = data.Length;

            // A 1 ms pause precedes each piece; the do-while sends one empty piece when data is
            // empty.
            do
            {
                Thread.Sleep(1);

                var size = Math.Min(length, 8);

                (Port as SingleUsbPort)!.Send(data.Extract(data.Length - length, size));

                length -= size;
            }
            while (length > 0);
        }

        protected override bool ReceiveData(out byte[] data)
        {
            return (Port as SingleUsbPort)!.Receive(255, out data);
        }
    }
}
