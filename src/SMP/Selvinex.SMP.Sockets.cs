using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Selvinex.Common;
using Selvinex.IO;
using Selvinex.Wrapping;


namespace Selvinex.SMP
{
    /// <summary>
    /// Base for every link type. Wraps each transport operation in a ProtocolSocketError and
    /// notifies listeners only after the operation has succeeded.
    /// </summary>
    public abstract class ProtocolSocket
    {
        public CommunicationPort Port { get; private set; }

        /// <summary>
        /// The logger doubles as the lock object that serializes transport calls on this socket.
        /// </summary>
        internal DebugLogger logger;

        protected ProtocolSocket(CommunicationPort port)
        {
            logger = new DebugLogger(this);
            Port = port;
        }

        /// <summary>
        /// Chooses the socket by runtime port type. Any port type not listed raises
        /// NotSupportedException.
        /// </summary>
        public static ProtocolSocket Create(CommunicationPort port)
        {
            if(port is Selvinex.IO.SerialPort) return new SerialSocket(port as IO.SerialPort);
            else if(port is Selvinex.IO.CanPort) return new CanSocket(port as IO.CanPort);
            else if(port is Selvinex.IO.ProfibusPort) return new ProfibusSocket(port as IO.ProfibusPort);
            else if(port is Selvinex.IO.SingleUsbPort) return new SingleUsbSocket(port as IO.SingleUsbPort);
            else if(port is Selvinex.IO.MultiUsbPort) return new MultiUsbSocket(port as IO.MultiUsbPort);
            else if(port is Selvinex.IO.TcpPort) return new TcpSocket(port as IO.TcpPort);
            else throw new NotSupportedException();
        }

        #region events

        public class InitializeEvent : TimeEvent
        {
            internal InitializeEvent(ProtocolSocket socket) : base(socket) { }
        }

        public class DeinitializeEvent : TimeEvent
        {
            internal DeinitializeEvent(ProtocolSocket socket) : base(socket) { }
        }

        public class ResetEvent : TimeEvent
        {
            internal ResetEvent(ProtocolSocket socket) : base(socket) { }
        }

        public class SendEvent : TimeEvent
        {
            public RequestMessage Request { get; private set; }

            internal SendEvent(ProtocolSocket socket, RequestMessage request) : base(socket) { Request = request; }

            public override string ToString() { return Strings.WordSequence(base.ToString(), Request); }
        }

        public class ReceiveEvent : TimeEvent
        {
            public ResponseMessage Response { get; private set; }

            internal ReceiveEvent(ProtocolSocket socket, ResponseMessage response) : base(socket) { Response = response; }

            public override string ToString() { return Strings.WordSequence(base.ToString(), Response); }
        }

        public class QueryEvent : TimeEvent
        {
            public RequestMessage Request { get; private set; }
            public ResponseMessage Response { get; private set; }

            internal QueryEvent(ProtocolSocket socket, RequestMessage request, ResponseMessage response) : base(socket) { Request = request; Response = response; }

            public override string ToString() { return Strings.WordSequence(base.ToString(), Request, Response); }
        }

        public class SearchEvent : TimeEvent
        {
            public byte[] Members { get; private set; }

            internal SearchEvent(ProtocolSocket socket, byte[] members) : base(socket) { Members = members; }

            public override string ToString() { return Strings.WordSequence(base.ToString(), String.Join(" ", Members)); }
        }

        protected abstract void InitializeSocket();
        protected abstract void DeinitializeSocket();
        protected abstract void ResetSocket();
        protected abstract void SendRequest(RequestMessage request);
        protected abstract void ReceiveResponse(out ResponseMessage response);
        protected abstract void QueryCommand(RequestMessage request, out ResponseMessage response);
        protected abstract byte[] SearchMembers(SmpCmdCode command);

        #region initialize event

        /// <summary>
        /// Starting from an empty delegate means the event can be raised without a null check, even
        /// when there are no subscribers.
        /// </summary>
        Action<InitializeEvent> onInitialize = (a) => { };

        public void Initialize()
        {
            try { lock(logger) InitializeSocket(); }
            catch(Exception e) { throw new ProtocolSocketError(ProtocolSocketErrorCode.InitializeFailed, this, e); }
            // Listeners run outside the lock and only when initialization did not throw.
            onInitialize(new InitializeEvent(this));
        }

        public event Action<InitializeEvent> OnInitialize
        {
            add
            {
                Action<InitializeEvent> onInitialize, local;

                // Lock-free add: the combined delegate is retried until no other thread has
                // swapped the field in between.
                onInitialize = this.onInitialize;
                do
                {
                    local = onInitialize;
                    onInitialize = Interlocked.CompareExchange(ref this.onInitialize, local + value, local);
                }
                while(onInitialize != local);
            }
            remove
            {
                Action<InitializeEvent> onInitialize, local;

                onInitialize = this.onInitialize;
                do
                {
                    local = onInitialize;
                    onInitialize = Interlocked.CompareExchange(ref this.onInitialize, local - value, local);
                }
                while(onInitialize != local);
            }
        }
        #endregion

        #region deinitialize event

        Action<DeinitializeEvent> onDeinitialize = (a) => { };

        public void Deinitialize()
        {
            try { lock(logger) DeinitializeSocket(); }
            catch(Exception e) { throw new ProtocolSocketError(ProtocolSocketErrorCode.DeinitializeFailed, this, e); }
            onDeinitialize(new DeinitializeEvent(this));
        }

        public event Action<DeinitializeEvent> OnDeinitialize
        {
            add
            {
                Action<DeinitializeEvent> onDeinitialize, local;

                onDeinitialize = this.onDeinitialize;
                do
                {
                    local = onDeinitialize;
                    onDeinitialize = Interlocked.CompareExchange(ref this.onDeinitialize, local + value, local);
                }
                while(onDeinitialize != local);
            }
            remove
            {
                Action<DeinitializeEvent> onDeinitialize, local;

                onDeinitialize = this.onDeinitialize;
                do
                {
                    local = onDeinitialize;
                    onDeinitialize = Interlocked.CompareExchange(ref this.onDeinitialize, local - value, local);
                }
                while(onDeinitialize != local);
            }
        }
        #endregion

        #region reset event

        Action<ResetEvent> onReset = (a) => { };

        public void Reset()
        {
            try { lock(logger) ResetSocket(); }
            catch(Exception e) { throw new ProtocolSocketError(ProtocolSocketErrorCode.ResetFailed, this, e); }
            onReset(new ResetEvent(this));
        }

        public event Action<ResetEvent> OnReset
        {
            add
            {
                Action<ResetEvent> onReset, local;

                onReset = this.onReset;
                do
                {
                    local = onReset;
                    onReset = Interlocked.CompareExchange(ref this.onReset, local + value, local);
                }
                while(onReset != local);
            }
            remove
            {
                Action<ResetEvent> onReset, local;

                onReset = this.onReset;
                do
                {
                    local = onReset;
                    onReset = Interlocked.CompareExchange(ref this.onReset, local - value, local);
                }
                while(onReset != local);
            }
        }
        #endregion

        #region send event

        Action<SendEvent> onSend = (a) => { };

        public void Send(RequestMessage request)
        {
            try { lock(logger) SendRequest(request); }
            catch(Exception e) { throw new ProtocolSocketError(ProtocolSocketErrorCode.SendFailed, this, e); }
            onSend(new SendEvent(this, request));
        }

        public event Action<SendEvent> OnSend
        {
            add
            {
                Action<SendEvent> onSend, local;

                onSend = this.onSend;
                do
                {
                    local = onSend;
                    onSend = Interlocked.CompareExchange(ref this.onSend, local + value, local);
                }
                while(onSend != local);
            }
            remove
            {
                Action<SendEvent> onSend, local;

                onSend = this.onSend;
                do
                {
                    local = onSend;
                    onSend = Interlocked.CompareExchange(ref this.onSend, local - value, local);
                }
                while(onSend != local);
            }
        }
        #endregion

        #region receive event

        Action<ReceiveEvent> onReceive = (a) => { };

        public bool Receive(out ResponseMessage response)
        {
            try { lock(logger) ReceiveResponse(out response); }
            catch(Exception e) { throw new ProtocolSocketError(ProtocolSocketErrorCode.ReceiveFailed, this, e); }
            // A null response means nothing arrived. That is not an error: it returns false and
            // raises no event.
            if(response != null) onReceive(new ReceiveEvent(this, response));
            return (response != null);
        }

        public event Action<ReceiveEvent> OnReceive
        {
            add
            {
                Action<ReceiveEvent> onReceive, local;

                onReceive = this.onReceive;
                do
                {
                    local = onReceive;
                    onReceive = Interlocked.CompareExchange(ref this.onReceive, local + value, local);
                }
                while(onReceive != local);
            }
            remove
            {
                Action<ReceiveEvent> onReceive, local;

                onReceive = this.onReceive;
                do
                {
                    local = onReceive;
                    onReceive = Interlocked.CompareExchange(ref this.onReceive, local - value, local);
                }
                while(onReceive != local);
            }
        }
        #endregion

        #region query event

        Action<QueryEvent> onQuery = (a) => { };

        public bool Query(RequestMessage request, out ResponseMessage response)
        {
            // Like the other operations, the query runs under the logger lock.
            try { lock(logger) QueryCommand(request, out response); }
            catch(Exception e) { throw new ProtocolSocketError(ProtocolSocketErrorCode.QueryFailed, this, e); }
            if(response != null) onQuery(new QueryEvent(this, request, response));
            return (response != null);
        }

        public event Action<QueryEvent> OnQuery
        {
            add
            {
                Action<QueryEvent> onQuery, local;

                onQuery = this.onQuery;
                do
                {
                    local = onQuery;
                    onQuery = Interlocked.CompareExchange(ref this.onQuery, local + value, local);
                }
                while(onQuery != local);
            }
            remove
            {
                Action<QueryEvent> onQuery, local;

                onQuery = this.onQuery;
                do
                {
                    local = onQuery;
                    onQuery = Interlocked.CompareExchange(ref this.onQuery, local - value, local);
                }
                while(onQuery != local);
            }
        }
        #endregion

        #region search event

        Action<SearchEvent> onSearch = (a) => { };

        public byte[] Search()
        {
            var result = new List<byte>();

            try
            {
                lock(logger)
                {
                    result.AddRange(SearchMembers(SmpCmdCode.GET_CONFIG_EXT));
                }
            }
            catch { }

            onSearch(new SearchEvent(this, result.ToArray()));
            return result.ToArray();
        }

        public event Action<SearchEvent> OnSearch
        {
            add
            {
                Action<SearchEvent> onSearch, local;

                onSearch = this.onSearch;
                do
                {
                    local = onSearch;
                    onSearch = Interlocked.CompareExchange(ref this.onSearch, local + value, local);
                }
                while(onSearch != local);
            }
            remove
            {
                Action<SearchEvent> onSearch, local;

                onSearch = this.onSearch;
                do
                {
                    local = onSearch;
                    onSearch = Interlocked.CompareExchange(ref this.onSearch, local - value, local);
                }
                while(onSearch != local);
            }
        }
        #endregion

        #region subscription

        /// <summary>
        /// Subscribe registers the handler for all seven events. Calling it twice adds the handler
        /// twice, and each Unsubscribe removes one copy per event.
        /// </summary>
        public virtual void Subscribe(IListener listener)
        {
            OnInitialize += listener.OnEvent;
            OnDeinitialize += listener.OnEvent;
            OnReset += listener.OnEvent;
            OnSend += listener.OnEvent;
            OnReceive += listener.OnEvent;
            OnQuery += listener.OnEvent;
            OnSearch += listener.OnEvent;
        }

        public virtual void Unsubscribe(IListener listener)
        {
            OnInitialize -= listener.OnEvent;
            OnDeinitialize -= listener.OnEvent;
            OnReset -= listener.OnEvent;
            OnSend -= listener.OnEvent;
            OnReceive -= listener.OnEvent;
            OnQuery -= listener.OnEvent;
            OnSearch -= listener.OnEvent;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Base for transports that receive a reply in pieces and must decide when enough bytes have
    /// arrived.
    /// </summary>
    public abstract class FragmentationSocket : ProtocolSocket
    {
        protected FragmentationSocket(CommunicationPort port)
            : base(port)
        { }

        protected override void DeinitializeSocket()
        {
            if(Port.Active) Port.Close();
        }

        /// <summary>
        /// Byte 0 is the announced length and byte 1 is the command. A zero length or fewer than
        /// two bytes is never complete.
        /// </summary>
        public static bool ValidFragment(byte[] data, int limit)
        {
            if(data.Length < 2 || data[0] == 0x00) return false;
            else
            {
                if(data.Length >= 3 && data[0] == 0x02) return true;

                // For extended config replies, the fragment counts as complete only when it has
                // exactly the expected limit and the announced length covers it.
                if(data[1] == (byte)SmpCmdCode.GET_CONFIG_EXT) return (data[0] >= data.Length && data.Length == limit);
                if(data[1] == (byte)SmpCmdCode.SET_CONFIG_EXT) return (data[0] >= (data.Length - 1) && data.Length == limit);
                // CHECK_POS_VEL_I allows one more extra byte than the general rule below. For
                // example, length 5 needs at least 7 bytes here but only 6 otherwise.
                if(data[1] == (byte)SmpCmdCode.CHECK_POS_VEL_I) return data[0] <= (data.Length - 2);

                return data[0] <= (data.Length - 1);
            }
        }
    }
}
