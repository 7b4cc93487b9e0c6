/*
 * Turns a byte-stream port into SMP messages. Each ReceiveResponse call appends whatever the port
 * delivers to a fixed 500-byte buffer, tries to deserialize one message from its start, and shifts
 * the consumed bytes out. Bytes before a message, messages that are not responses, and data that
 * fills the buffer or lies a second without completing a message are all reported through
 * OnDataTrash. The buffer and its charge count persist between calls, and ResetSocket clears both
 * the port and the count.
 */
using Selvinex.Common;
using Selvinex.IO;
using System;

namespace Selvinex.SMP
{
    // class - ProtocolSocket for FlowPorts

    public abstract class FlowSocket : ProtocolSocket
    {
        // fields

        protected Byte[] buffer = new Byte[500];

        // charge - number of bytes saved in buffer
        protected Int32 charge;

        // expiration - point in time of last receiving (added by seconds on receiving)
        private DateTime expiration;

        // subscription

        public event Action<DataTrashEvent> OnDataTrash = a => { };

        // constructor

        protected FlowSocket(FlowPort port) : base(port)
        {
        }

        // methods - initialization and deinitialization

        protected override void InitializeSocket()
        {
            if (Port.Active == false)
            {
                Port.Open();
            }
        }

        protected override void DeinitializeSocket()
        {
            if (Port.Active == true)
            {
                Port.Close();
            }
        }

        // methods - send and receive

        protected override void ResetSocket()
        {
            Port.Flush();
            // Clearing charge drops any partly collected message, so it cannot be joined with
            // bytes from the next exchange.
            charge = 0;
        }

        protected override void SendRequest(RequestMessage request)
        {
            ((FlowPort)Port).Send(Smp.SerializeMessage(request));
        }

        protected override void ReceiveResponse(out ResponseMessage response)
        {
            response = null;

            Byte[] data;
            // Only the free space left in the buffer is requested, so the copy below stays inside
            // the buffer.
            if (((FlowPort)Port).Receive(buffer.Length - charge, out data) == true)
            {
                // there is data in the port, so buffer and extend expiration
                Buffer.BlockCopy(data, 0, buffer, charge, data.Length);
                charge += data.Length;
                // Each arrival pushes the deadline one second ahead, so a partial message is
                // discarded only after a full second with no new bytes.
                expiration = DateTime.Now.AddSeconds(1);
            }

            Int32 trash;
            ProtocolMessage message;
            // trash receives the count of leading bytes skipped before the message that was found.
            if (Smp.DeserializeMessage(buffer, 0, charge, out trash, out message) == true)
            {
                // there is a valid SMP message in the buffer, copy the trash if any and pass the message
                if (trash > 0)
                {
                    OnDataTrash(new DataTrashEvent(this, Bytes.Extract(buffer, trash)));
                }
                // set response if the message in the buffer is a response to the request
                if (message is ResponseMessage)
                {
                    response = (ResponseMessage)message;
                }
                else
                {
                    // else it is no response, pass it as trash
                    OnDataTrash(new DataTrashEvent(this, Bytes.Extract(buffer, trash, message.Data.Length + 6)));
                }

                // remove data, which is processed from buffer
                trash += message.Data.Length + 6;
                // The 6 added to the data length is counted as the message's framing. For example,
                // with 3 trash bytes and 4 data bytes, 13 bytes are removed, charge drops by 13,
                // and the rest moves to index 0.
                Buffer.BlockCopy(buffer, trash, buffer, 0, charge -= trash);
            }
            else if (charge == buffer.Length || (charge > 0 && expiration < DateTime.Now))
            {
                // buffer is full or expired without a valid message, pass the data as trash
                OnDataTrash(new DataTrashEvent(this, Bytes.Extract(buffer, charge)));
                // Dropping everything restarts collection from an empty buffer; otherwise a full
                // buffer would leave no room for further receiving.
                charge = 0;
            }
        }

        // method - subscription

        public override void Subscribe(IListener listener)
        {
            base.Subscribe(listener);

            // Listeners get trash events in addition to the base socket's events, and Unsubscribe
            // removes both in the same way.
            OnDataTrash += listener.OnEvent;
        }

        public override void Unsubscribe(IListener listener)
        {
            base.Unsubscribe(listener);

            OnDataTrash -= listener.OnEvent;
        }

        // class - event data for data trash passings

        public class DataTrashEvent : TimeEvent
        {
            // property

            public Byte[] Data { get; private set; }

            // constructor

            internal DataTrashEvent(FlowSocket socket, Byte[] data) : base(socket)
            {
                Data = data;
            }

            // method

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
            }
        }
    }
}
