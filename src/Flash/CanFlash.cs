using System;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.Flash
{
    public class CanFlash:
        FlashProtocol
    {
        public UInt32 Outgoing
        {
            get;
            private set;
        }

        public UInt32 Incoming
        {
            get;
            private set;
        }

        public CanFlash(CanPort port, UInt32 outgoing, UInt32 incoming):
            base(port)
        {
            Outgoing = outgoing;
            Incoming = incoming;
        }

        /// <summary>
        /// Splits data into frames of at most 8 bytes on the Outgoing identifier, e.g. 20 bytes go
        /// as 8, 8, 4. Empty data still sends one empty frame.
        /// </summary>
        protected override void SendData(Byte[] data)
        {
            Int32 total = data.Length;
            do
            {
                Int32 size = Math.Min(total, 8);
                (Port as CanPort).Send(new CanFrame(Outgoing, data, data.Length - total, size));
                total -= size;
            } while (total > 0);
        }

        /// <summary>
        /// Drains every pending frame and joins only those with the Incoming identifier in arrival
        /// order. All others are dropped, and false means none matched.
        /// </summary>
        protected override Boolean ReceiveData(out Byte[] data)
        {
            data = null;
            CanFrame frame;
            while ((Port as CanPort).Receive(out frame))
                if (frame.Identifier == Incoming)
                    data = Bytes.Combine(data, frame.Data);
            return data != null;
        }
    }
}
