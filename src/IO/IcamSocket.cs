using System;
using System.Threading;
using System.Text;

using Selvinex.Common;

namespace Selvinex.IO
{
    /// <summary>
    /// Represents communication with Icam.
    /// </summary>
    public class IcamSocket
    {
        /// <summary>
        /// Created in the constructor with this instance as its owner.
        /// </summary>
        internal DebugLogger logger;
        /// <summary>
        /// Represents the communication port.
        /// </summary>
        public GenericSerial Port { get; private set; }
        /// <summary>
        /// Represents the buffer for storing raw data furing receiving.
        /// </summary>
        byte[] buffer = new byte[100];
        /// <summary>
        /// Represents the number of elements in the buffer.
        /// </summary>
        int charge = 0;
        /// <summary>
        /// Represents the time waiting for a response.
        /// </summary>
        DateTime expiration;
        /// <summary>
        /// Represents the initialization event.
        /// </summary>
        public class InitializeEvent : TimeEvent
        {
            internal InitializeEvent(IcamSocket socket) : base(socket) { }
        }
        /// <summary>
        /// Represents the deinitialization event.
        /// </summary>
        public class DeinitializeEvent : TimeEvent
        {
            internal DeinitializeEvent(IcamSocket socket) : base(socket) { }
        }
        /// <summary>
        /// Represents the reset event.
        /// </summary>
        public class ResetEvent : TimeEvent
        {
            internal ResetEvent(IcamSocket socket) : base(socket) { }
        }
        /// <summary>
        /// Represents the send event.
        /// </summary>
        public class SendEvent : TimeEvent
        {
            /// <summary>
            /// Represents the sent request.
            /// </summary>
            public string Request { get; private set; }
            internal SendEvent(IcamSocket socket, string request) : base(socket) { Request = request; }
            public override string ToString() { return Strings.WordSequence(base.ToString(), Request); }
        }
        /// <summary>
        /// Represents the trash event.
        /// </summary>
        public class TrashEvent : TimeEvent
        {
            /// <summary>
            /// Represents the discarded bytes.
            /// </summary>
            public byte[] Trash { get; private set; }
            internal TrashEvent(IcamSocket socket, byte[] trash) : base(socket) { Trash = trash; }
            public override string ToString() { return Strings.WordSequence(base.ToString(), BitConverter.ToString(Trash)); }
        }
        /// <summary>
        /// Represents the receive event.
        /// </summary>
        public class ReceiveEvent : TimeEvent
        {
            /// <summary>
            /// Represents the resived response.
            /// </summary>
            public string Response { get; private set; }
            internal ReceiveEvent(IcamSocket socket, string response) : base(socket) { Response = response; }
            public override string ToString() { return Strings.WordSequence(base.ToString(), Response); }
        }
        /// <summary>
        /// Represents the query event.
        /// </summary>
        public class QueryEvent : TimeEvent
        {
            /// <summary>
            /// Represents the sending request.
            /// </summary>
            public string Request { get; private set; }
            /// <summary>
            /// Represents the resived response.
            /// </summary>
            public string Response { get; private set; }
            internal QueryEvent(IcamSocket socket, string request, string response) : base(socket) { Request = request; Response = response; }
            public override string ToString() { return Strings.WordSequence(base.ToString(), Request, Response); }
        }
        /// <summary>
        /// Represents the initialization event.
        /// </summary>
        private Action<InitializeEvent> onInitialize = (e) => { };
        /// <summary>
        /// Represents the deinitialization event.
        /// </summary>
        private Action<DeinitializeEvent> onDeinitialize = (e) => { };
        /// <summary>
        /// Represents the reset event.
        /// </summary>
        private Action<ResetEvent> onReset = (e) => { };
        /// <summary>
        /// Represents the send event.
        /// </summary>
        private Action<SendEvent> onSend = (e) => { };
        /// <summary>
        /// Represents the trash event.
        /// </summary>
        private Action<TrashEvent> onTrash = (e) => { };
        /// <summary>
        /// Represents the receive event.
        /// </summary>
        private Action<ReceiveEvent> onReceive = (e) => { };
        /// <summary>
        /// Represents the query event.
        /// </summary>
        private Action<QueryEvent> onQuery = (e) => { };
        /// <summary>
        /// Creates a new instance with the specified communication port.
        /// </summary>
        /// <param name="port"></param>
        public IcamSocket(GenericSerial port)
        {
            // The logger exists before the port is assigned, so it is available from construction
            // onward.
            logger = new DebugLogger(this);
            Port = port;
        }
        /// <summary>
        /// Opens the port linked to the instance.
        /// </summary>
        public void Initialize()
        {
            try
            {
                Port.Open();
            }
            catch (Exception ex)
            {
                // Open failures are wrapped with the socket as context, and the initialize event
                // is raised only after a successful open.
                throw new IcamSocketError(IcamSocketErrorCode.InitializeFailed, this, ex);
            }
            onInitialize(new InitializeEvent(this));
        }
        /// <summary>
        /// Notifies when the instance has been initialized.
        /// </summary>
        public event Action<InitializeEvent> OnInitialize { add { onInitialize += value; } remove { onInitialize -= value; } }
        /// <summary>
        /// Closes the port linked to the instance.
        /// </summary>
        public void Deinitialize()
        {
            try
            {
                Port.Close();
            }
            catch (Exception ex)
            {
                // The deinitialize event is raised only when the port has closed without error.
                throw new IcamSocketError(IcamSocketErrorCode.DeinitializeFailed, this, ex);
            }
            onDeinitialize(new DeinitializeEvent(this));
        }
        /// <summary>
        /// Notifies when the instance has been deinitialized.
        /// </summary>
        public event Action<DeinitializeEvent> OnDeinitialize { add { onDeinitialize += value; } remove { onDeinitialize -= value; } }
        /// <summary>
        /// Discards all data received to that moment from the linked port and clears the receiving buffer.
        /// </summary>
        public void Reset()
        {
            try
            {
                // Clearing charge only after a successful flush keeps the buffer and port
                // consistent if the flush throws.
                Port.Flush();
            }
            catch (Exception ex)
            {
                throw new IcamSocketError(IcamSocketErrorCode.ResetFailed, this, ex);
            }
            // Partly collected bytes are dropped together with the port data, so the next Receive
            // starts a fresh frame.
            charge = 0;
            onReset(new ResetEvent(this));
        }
        /// <summary>
        /// Notifies when the instance has been reset.
        /// </summary>
        public event Action<ResetEvent> OnReset { add { onReset += value; } remove { onReset -= value; } }
        /// <summary>
        /// Sends the specified request serialized and packed to the linked port.
        /// </summary>
        /// <param name="request">
        /// The request to be sent.
        /// </param>
        public void Send(string request)
        {
            try
            {
                // Each request is framed as a leading 0x3A byte, the ASCII request, and a trailing
                // 0x0D 0x0A pair. The request "AB" goes out as 3A 41 42 0D 0A.
                Port.Send(
                    Bytes.Combine(
                        new byte[] { 0x3A },
                        Encoding.ASCII.GetBytes(request),
                        new byte[] { 0x0D, 0x0A }
                    )
                );
            }
            catch (Exception ex)
            {
                throw new IcamSocketError(IcamSocketErrorCode.SendFailed, this, ex);
            }
            // Listeners receive the bare request without the framing bytes.
            onSend(new SendEvent(this, request));
        }
        /// <summary>
        /// Notifies when the instance has sent a request.
        /// </summary>
        public event Action<SendEvent> OnSend { add { onSend += value; } remove { onSend -= value; } }
        /// <summary>
        /// Receives all bytes contained in the receiving series from the linked port, that is, collects bytes received until a line feed or semicolon occurs.
        /// If a line feed or semicolon occurs then the serial received is deserialized.
        /// If the limit of the receiving buffer is reached or the waiting time has expired then the contents of the buffer is discarded as incorrect.
        /// </summary>
        /// <returns>
        /// Returns the value indicating whether bytes of a correct response have arrived.
        /// If so then the var contains the received response.
        /// </returns>
        public bool Receive(out string response)
        {
            response = null;
            byte[] bytes;
            try
            {
                // Asking only for the free space keeps the copy below within the 100-byte buffer.
                Port.Receive(buffer.Length - charge, out bytes);
            }
            catch (Exception ex)
            {
                throw new IcamSocketError(IcamSocketErrorCode.ReceiveFailed, this, ex);
            }
            if (bytes != null)
            {
                // New bytes are appended after those kept from earlier calls, since a frame can
                // arrive in pieces.
                Buffer.BlockCopy(bytes, 0, buffer, charge, bytes.Length);
                charge += bytes.Length;
                // The deadline is pushed back on every arrival: the time to transfer a full buffer
                // plus 500 ms. Only silence after the last byte expires it.
                expiration = DateTime.Now.AddMilliseconds(Port.TransferTime(buffer.Length) + 500);
            }
            // Only the first delimiter is handled per call. Later frames stay buffered for the
            // next call, even if no new bytes arrive.
            for (int i = 0; i < charge; i++)
                if (buffer[i] == 0x0A || buffer[i] == 0x3B)
                {
                    // The response excludes the delimiter and stops early at a zero byte. Trim
                    // removes the carriage return before a line feed.
                    response = Strings.FromNullTerminated(buffer, 0, i);
                    response = response.Trim();
                    // charge shrinks before the copy length is taken. With 40 bytes and a
                    // delimiter at index 9, charge becomes 30, and bytes 10 to 39 move to the
                    // front.
                    Buffer.BlockCopy(buffer, i + 1, buffer, 0, charge -= i + 1);
                    onReceive(new ReceiveEvent(this, response));
                    return true;
                }
            // A full buffer with no delimiter can never complete a frame, and stale partial data
            // would corrupt the next response, so both are discarded.
            if ((charge == buffer.Length) || (charge > 0 && expiration < DateTime.Now))
            {
                // Trashed bytes are copied out before charge is reset, so the event keeps their
                // contents.
                onTrash(new TrashEvent(this, Bytes.Extract(buffer, charge)));
                charge = 0;
            }
            return false;
        }
        /// <summary>
        /// Notifies when the instanece trashes a response.
        /// </summary>
        public event Action<TrashEvent> OnTrash { add { onTrash += value; } remove { onTrash -= value; } }
        /// <summary>
        /// Notifies when the instanece receives a response.
        /// </summary>
        public event Action<ReceiveEvent> OnReceive { add { onReceive += value; } remove { onReceive -= value; } }
        /// <summary>
        /// Queries Icam: sends the request and receives the response.
        /// </summary>
        /// <param name="request">
        /// The request to be sent.
        /// </param>
        /// <param name="response">
        /// The received response.
        /// </param>
        /// <returns>
        /// Returns the value indicating whether the response has been received.
        /// If so then the var contains the received response.
        /// </returns>
        public bool Query(string request, out string response)
        {
            // Send errors propagate before any waiting starts.
            Send(request);
            // The one-second window starts after the send. At least one Receive attempt is made
            // even if the send itself took longer.
            DateTime now = DateTime.Now.AddSeconds(1);
            do
            {
                if (Receive(out response))
                {
                    onQuery(new QueryEvent(this, request, response));
                    return true;
                }
                // A short sleep between polls keeps the loop from spinning a core while waiting.
                Thread.Sleep(1);
            }
            while (now > DateTime.Now);
            // A timeout leaves any partial bytes buffered; Receive's own expiry discards them
            // later.
            return false;
        }
        /// <summary>
        /// Notifies when the instanece queries Icam.
        /// </summary>
        public event Action<QueryEvent> OnQuery { add { onQuery += value; } remove { onQuery -= value; } }
        /// <summary>
        /// Subscribes the specified listener.
        /// </summary>
        /// <param name="listener">
        /// The listener to be subscribed.
        /// </param>
        public virtual void Subscribe(IListener listener)
        {
            OnInitialize += listener.OnEvent;
            OnDeinitialize += listener.OnEvent;
            OnReset += listener.OnEvent;
            OnSend += listener.OnEvent;
            OnTrash += listener.OnEvent;
            OnReceive += listener.OnEvent;
            OnQuery += listener.OnEvent;
        }
        /// <summary>
        /// Unsubscribes the specified listener.
        /// </summary>
        /// <param name="listener">
        /// The listener to be unsubscribed.
        /// </param>
        public virtual void Unsubscribe(IListener listener)
        {
            OnInitialize -= listener.OnEvent;
            OnDeinitialize -= listener.OnEvent;
            OnReset -= listener.OnEvent;
            OnSend -= listener.OnEvent;
            OnTrash -= listener.OnEvent;
            OnReceive -= listener.OnEvent;
            OnQuery -= listener.OnEvent;
        }
    }
}
