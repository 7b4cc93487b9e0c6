using System;
using System.Linq;

using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.SMP
{
    /// <summary>
    /// Base class for establishing communication with SMP-modules via any flow-orientated port.
    /// </summary>
    public abstract class FlowSocket : ProtocolSocket
    {
        /// <summary>
        /// Event indicating that received data could not be resolved as an SMP-packet.
        /// </summary>
        public class DataTrashEvent : TimeEvent
        {
            /// <summary>
            /// Data that could not be resolved as an SMP-packet.
            /// </summary>
            public byte[] Data { get; private set; }

            //Not available to anyone.
            internal DataTrashEvent(FlowSocket socket, byte[] data) : base(socket)
            {
                Data = data;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
            }
        }

        /// <summary>
        /// Raised whenever data is received and cannot be resolved as an SMP-packet.
        /// </summary>
        public event Action<DataTrashEvent> OnDataTrash = delegate { };

        //Buffer that stores data received from the port until enough bytes have been gathered for the header of an SMP-packet.
        protected byte[] buffer = new byte[500];

        //Number of valid bytes in the buffer.
        protected int charge = 0;

        //Timestamp indicating when data will be considered expired.
        DateTime expiration;

        /// <param name="port">Serial port to be used to exchange SMP-packets.</param>
        protected FlowSocket(FlowPort port) : base(port) { }

        protected override void InitializeSocket()
        {
            if (!Port.Active) Port.Open();
        }

        protected override void DeinitializeSocket()
        {
            if (Port.Active) Port.Close();
        }

        protected override void ResetSocket()
        {
            Port.Flush();
            charge = 0;
        }

        protected override void SendRequest(RequestMessage request)
        {
            (Port as FlowPort).Send(Smp.SerializeMessage(request));
        }

        protected override void ReceiveResponse(out ResponseMessage response)
        {
            response = null;
            byte[] data;

            // Requests only the free space left in the buffer, so appended data can never overflow
            // it; with a full buffer nothing more is read.
            if ((Port as FlowPort).Receive(buffer.Length - charge, out data))
            {
                Buffer.BlockCopy(data, 0, buffer, charge, data.Length);
                charge += data.Length;
                // Every arrival pushes the expiry one second ahead, so a partial packet is kept
                // while bytes keep coming.
                expiration = DateTime.Now.AddSeconds(1.0);
            }

            int extracted;
            ProtocolMessage message;

            if (Smp.DeserializeMessage(buffer, 0, charge, out extracted, out message))
            {
                // A positive extracted count means bytes before the packet could not be parsed;
                // they are reported before the packet is used.
                if (extracted > 0) OnDataTrash(new DataTrashEvent(this, Bytes.Extract(buffer, extracted)));

                // A message that is not a response, such as an echoed request, is reported as
                // trash but still removed below.
                if (message is ResponseMessage)
                    response = message as ResponseMessage;
                else //Delete foreign messages from the buffer.
                    OnDataTrash(new DataTrashEvent(this, Bytes.Extract(buffer, extracted, message.Data.Length + 6)));

                // Six bytes of framing are added to the payload length to get the end of the
                // packet; with 3 skipped bytes and 4 data bytes, 13 bytes are removed.
                extracted += message.Data.Length + 6;
                // Shifts the rest to the front and shrinks charge in the same step, so the buffer
                // always starts at offset zero.
                Buffer.BlockCopy(buffer, extracted, buffer, 0, charge -= extracted);
            }
            else if (charge == buffer.Length || (charge > 0 && expiration < DateTime.Now)) //Delete unhandled data from the buffer.
            {
                OnDataTrash(new DataTrashEvent(this, Bytes.Extract(buffer, charge)));
                charge = 0;
            }
        }

        public override void Subscribe(IListener listener)
        {
            base.Subscribe(listener);

            OnDataTrash += listener.OnEvent;
        }

        public override void Unsubscribe(IListener listener)
        {
            base.Unsubscribe(listener);

            OnDataTrash -= listener.OnEvent;
        }
    }
}
