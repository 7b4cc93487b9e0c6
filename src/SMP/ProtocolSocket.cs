/*
 * Wraps one physical link in a common set of operations. Create picks a transport-specific
 * subclass from the port's runtime type. Each public method runs the matching abstract operation
 * under a lock on the shared logger, turns any exception into a ProtocolSocketError, and raises
 * the matching event only after success. Each event object carries the socket and, where relevant,
 * the request, the response or the found members. Listeners attach through Subscribe, which binds
 * one OnEvent handler to all seven events.
 */
using System;
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.SMP {
    /// <summary>Defines the communication endpoint for the SMP protocol.</summary>
    public abstract class ProtocolSocket {
        /// <summary>Defines an event class.</summary>
        public class InitializeEvent : TimeEvent {
            internal InitializeEvent(ProtocolSocket socket) : base(socket) { }
        }

        /// <summary>Defines an event class.</summary>
        public class DeinitializeEvent : TimeEvent {
            internal DeinitializeEvent(ProtocolSocket socket) : base(socket) { }
        }

        /// <summary>Defines an event class.</summary>
        public class ResetEvent : TimeEvent {
            internal ResetEvent(ProtocolSocket socket) : base(socket) { }
        }

        /// <summary>Defines an event class.</summary>
        public class SendEvent : TimeEvent {
            /// <summary>Gets the request that was sent.</summary>
            public RequestMessage Request { get; private set; }

            internal SendEvent(ProtocolSocket socket, RequestMessage request) : base(socket) {
                Request = request;
            }

            /// <summary>Gets the string that represents the instance.</summary>
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), Request);
            }
        }

        /// <summary>Defines an event class.</summary>
        public class ReceiveEvent : TimeEvent {
            /// <summary>Gets the response that was received.</summary>
            public ResponseMessage Response { get; private set; }

            internal ReceiveEvent(ProtocolSocket socket, ResponseMessage response) : base(socket) {
                Response = response;
            }

            /// <summary>Gets the string that represents the instance.</summary>
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), Response);
            }
        }

        /// <summary>Defines an event class.</summary>
        public class QueryEvent : TimeEvent {
            /// <summary>Gets the request that was sent.</summary>
            public RequestMessage Request { get; private set; }

            /// <summary>Gets the response that was received.</summary>
            public ResponseMessage Response { get; private set; }

            internal QueryEvent(ProtocolSocket socket, RequestMessage request, ResponseMessage response) : base(socket) {
                Request = request;
                Response = response;
            }

            /// <summary>Gets the string that represents the instance.</summary>
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), Request, Response);
            }
        }

        /// <summary>Defines an event class.</summary>
        public class SearchEvent : TimeEvent {
            /// <summary>Gets the members that were found.</summary>
            public byte[] Members { get; private set; }

            internal SearchEvent(ProtocolSocket socket, byte[] members) : base(socket) {
                Members = members;
            }

            /// <summary>Gets the string that represents the instance.</summary>
            public override string ToString() {
                // string.Join over the byte array writes each member as a decimal number, so
                // members {3, 12} appear as "3 12" after the base event text.
                return Strings.WordSequence(base.ToString(), string.Join(" ", Members));
            }
        }

        /// <summary>
        /// Each entry pairs two language variants of one failure message, and the {0} slot receives
        /// the port type when ProtocolSocketError builds its text.
        /// </summary>
        private static readonly LocalizerText TEXT_INITIALIZE_FAILED = ("Failed to initialize the protocol interface {0}!", "Fehler beim Initialisieren der Protokoll-Schnittstelle {0}!");
        private static readonly LocalizerText TEXT_DEINITIALIZE_FAILED = ("Failed to deinitialize the protocol interface {0}!", "Fehler beim Deinitialisieren der Protokoll-Schnittstelle {0}!");
        private static readonly LocalizerText TEXT_RESET_FAILED = ("Failed to reset buffer of the protocol interface {0}!", "Fehler beim Leeren des Puffers von der Protokoll-Schnittstelle {0}!");
        private static readonly LocalizerText TEXT_SEND_FAILED = ("Failed to send with the protocol interface {0}!", "Fehler beim Senden mit der Protokoll-Schnittstelle {0}!");
        private static readonly LocalizerText TEXT_RECEIVE_FAILED = ("Failed to receive with the protocol interface {0}!", "Fehler beim Empfangen mit der Protokoll-Schnittstelle {0}!");
        private static readonly LocalizerText TEXT_QUERY_FAILED = ("Failed to query with the protocol interface {0}!", "Fehler beim Abfragen mit der Protokoll-Schnittstelle {0}!");

        /// <summary>
        /// Besides logging, this instance is the lock object that serialises the transport
        /// operations of one socket. Concurrent callers on different threads therefore never
        /// interleave their transfers through the locking wrappers below.
        /// </summary>
        internal DebugLogger logger;

        /// <summary>Gets the communication port as the physical media.</summary>
        public CommunicationPort Port { get; private set; }
        /// <summary>Gets or sets the action to perform on a matching initialize event.</summary>
        public event Action<InitializeEvent> OnInitialize = (a) => { };
        /// <summary>Gets or sets the action to perform on a matching deinitialize event.</summary>
        public event Action<DeinitializeEvent> OnDeinitialize = (a) => { };
        /// <summary>Gets or sets the action to perform on a matching reset event.</summary>
        public event Action<ResetEvent> OnReset = (a) => { };
        /// <summary>Gets or sets the action to perform on a matching send event.</summary>
        public event Action<SendEvent> OnSend = (a) => { };
        /// <summary>Gets or sets the action to perform on a matching receive event.</summary>
        public event Action<ReceiveEvent> OnReceive = (a) => { };
        /// <summary>Gets or sets the action to perform on a matching query event.</summary>
        public event Action<QueryEvent> OnQuery = (a) => { };
        /// <summary>Gets or sets the action to perform on a matching search event.</summary>
        public event Action<SearchEvent> OnSearch = (a) => { };

        /// <summary>Initializes a new instance of the ProtocolSocket class.</summary>
        protected ProtocolSocket(CommunicationPort port) {
            // The logger is created before Port is assigned, so it receives the socket while Port
            // is still null.
            logger = new DebugLogger(this);
            Port = port;
        }

        /// <summary>Initializes a new instance of the ProtocolSocket class by specified communication port.</summary>
        public static ProtocolSocket Create(CommunicationPort port) {
            // The tests run in this order and the first match wins. A null port fails every is
            // test and ends at the NotSupportedException below, as does any port class not listed.
            if (port is SerialPort) return new SerialSocket(port as SerialPort);
            if (port is CanPort) return new CanSocket(port as CanPort);
            if (port is ProfibusPort) return new ProfibusSocket(port as ProfibusPort);
            if (port is SingleUsbPort) return new SingleUsbSocket(port as SingleUsbPort);
            if (port is MultiUsbPort) return new MultiUsbSocket(port as MultiUsbPort);
            if (port is TcpPort) return new TcpSocket(port as TcpPort);

            throw new NotSupportedException();
        }

        /// <summary>Call this to initialize the socket.</summary>
        public void Initialize() {
            try {
                // Only the subclass call sits inside the try. The event is raised after the lock
                // is released, so a failed initialize raises no event, and an exception from a
                // listener reaches the caller unwrapped.
                lock (logger) { InitializeSocket(); }
            } catch (Exception e) {
                // The caught exception is kept as the inner error, while the outer message names
                // the port type.
                throw new ProtocolSocketError(TEXT_INITIALIZE_FAILED, this, e);
            }

            OnInitialize(new InitializeEvent(this));
        }

        /// <summary>Call this to deinitialize the socket.</summary>
        public void Deinitialize() {
            try {
                lock (logger) { DeinitializeSocket(); }
            } catch (Exception e) {
                throw new ProtocolSocketError(TEXT_DEINITIALIZE_FAILED, this, e);
            }

            OnDeinitialize(new DeinitializeEvent(this));
        }

        /// <summary>Call this to reset the socket.</summary>
        public void Reset() {
            try {
                lock (logger) { ResetSocket(); }
            } catch (Exception e) {
                throw new ProtocolSocketError(TEXT_RESET_FAILED, this, e);
            }

            OnReset(new ResetEvent(this));
        }

        /// <summary>Call this to send a SMP request.</summary>
        public void Send(RequestMessage request) {
            try {
                // OnSend is raised only after SendRequest returned, and the event holds the same
                // request object that was passed in.
                lock (logger) { SendRequest(request); }
            } catch (Exception e) {
                throw new ProtocolSocketError(TEXT_SEND_FAILED, this, e);
            }

            OnSend(new SendEvent(this, request));
        }

        /// <summary>Call this to receive a SMP response.</summary>
        /// <param name="response">Holds the received response, if received.</param>
        /// <returns>True, if the response is complete and successfully received.</returns>
        public bool Receive(out ResponseMessage response) {
            try {
                // The implementation signals that no complete response is available by leaving
                // response null rather than by throwing. In that case the method returns false and
                // raises no event.
                lock (logger) { ReceiveResponse(out response); }
            } catch (Exception e) {
                throw new ProtocolSocketError(TEXT_RECEIVE_FAILED, this, e);
            }

            if (response != null) {
                OnReceive(new ReceiveEvent(this, response));
            }

            return response != null;
        }

        /// <summary>Call this to send a SMP request and receive a SMP response.</summary>
        /// <param name="request">The SMP request to be sent.</param>
        /// <param name="response">Holds the received response, if received.</param>
        /// <returns>True, if the response is complete and successfully received.</returns>
        public bool Query(RequestMessage request, out ResponseMessage response) {
            try {
                // Like the other wrappers, QueryCommand runs under the logger lock, so queries are
                // serialised against Send or Receive calls.
                lock (logger) { QueryCommand(request, out response); }
            } catch (Exception e) {
                throw new ProtocolSocketError(TEXT_QUERY_FAILED, this, e);
            }

            // As with Receive, a null response makes the query return false and raises no
            // QueryEvent.
            if (response != null) {
                OnQuery(new QueryEvent(this, request, response));
            }

            return response != null;
        }

        /// <summary>Call this to search for all members available on the media.</summary>
        /// <returns>The sorted list of found members, may be empty.</returns>
        public byte[] Search() {
            // Members are collected only from a SearchMembers call that returns. If it throws,
            // AddRange is never reached and the list stays empty.
            List<byte> members = new List<byte>();

            try {
                lock (logger) {
                    // Only the GET_CONFIG_EXT command is used to probe. A null result would make
                    // AddRange throw, and the catch below absorbs that as well, leaving an empty
                    // result.
                    members.AddRange(SearchMembers(SmpCmdCode.GET_CONFIG_EXT));
                }
            } catch {
                // Error occurred within the members search. Hence continue using the found members only.
            }

            // OnSearch is raised even when the search failed, so in that case listeners see an
            // empty member array.
            OnSearch(new SearchEvent(this, members.ToArray()));

            // The second ToArray gives the caller its own array, separate from the one in the
            // event, so a listener that changes its array does not change the returned result.
            return members.ToArray();
        }

        /// <summary>Subscribes the specified listener to this subject.</summary>
        /// <param name="listener">A listener that is to be subscribed.</param>
        public virtual void Subscribe(IListener listener) {
            // The same OnEvent method group is bound to all seven events. Calling Subscribe twice
            // for one listener adds it twice, so it then receives each event twice.
            OnInitialize += listener.OnEvent;
            OnDeinitialize += listener.OnEvent;
            OnReset += listener.OnEvent;
            OnSend += listener.OnEvent;
            OnReceive += listener.OnEvent;
            OnQuery += listener.OnEvent;
            OnSearch += listener.OnEvent;
        }

        /// <summary>Unsubscribes the specified listener from this subject.</summary>
        /// <param name="listener">A listener that is to be unsubscribed.</param>
        public virtual void Unsubscribe(IListener listener) {
            // Each removal takes out one binding of the handler, and removing a handler that was
            // never added leaves the event unchanged. The initial no-op lambdas are never removed
            // here, so the events stay non-null when raised.
            OnInitialize -= listener.OnEvent;
            OnDeinitialize -= listener.OnEvent;
            OnReset -= listener.OnEvent;
            OnSend -= listener.OnEvent;
            OnReceive -= listener.OnEvent;
            OnQuery -= listener.OnEvent;
            OnSearch -= listener.OnEvent;
        }

        /// <summary>Initializes the specific protocol socket.</summary>
        protected abstract void InitializeSocket();
        /// <summary>Deinitializes the specific protocol socket.</summary>
        protected abstract void DeinitializeSocket();
        /// <summary>Resets the communication port buffer of the protocol socket.</summary>
        protected abstract void ResetSocket();

        /// <summary>Sends a SMP request (just the raw BLOB on the physical media).</summary>
        protected abstract void SendRequest(RequestMessage request);
        /// <summary>Receives a SMP response (just the raw BLOB from the physical media).</summary>
        /// <param name="response">Holds the received response, if received.</param>
        protected abstract void ReceiveResponse(out ResponseMessage response);

        /// <summary>Queries a SMP command (sends a request and receives a response).</summary>
        /// <param name="request">The SMP request (command) to be sent.</param>
        /// <param name="response">The SMP response received, if no error occurred.</param>
        protected abstract void QueryCommand(RequestMessage request, out ResponseMessage response);

        /// <summary>Queries a SMP command (just the query for trial, without error handling).</summary>
        /// <returns>The sorted list of found members, may be empty.</returns>
        protected abstract byte[] SearchMembers(SmpCmdCode command);
    }
}
