using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Selvinex.Common;

namespace Selvinex
{
    namespace SMP
    {
        /// <summary>
        /// Protocol pipe
        /// </summary>
        public class ProtocolPipe : TaskThread, IListener
        {
            /// <summary>
            /// Socket error event
            /// </summary>
            public class SocketErrorEvent : TimeEvent
            {
                /// <summary>
                /// Exception
                /// </summary>
                public Exception Fault { get; private set; }

                /// <summary>
                /// Helper function
                /// </summary>
                /// <param name="pipe"></param>
                /// <param name="fault"></param>
                internal SocketErrorEvent(ProtocolPipe pipe, Exception fault) : base(pipe)
                {
                    Fault = fault;
                }

                /// <summary>
                /// String representation
                /// </summary>
                /// <returns></returns>
                override public string ToString()
                {
                    return Strings.WordSequence(base.ToString(), Fault.Message);
                }
            }

            /// <summary>
            /// Underlying protocol socket
            /// </summary>
            public ProtocolSocket Socket { get; private set; }

            /// <summary>
            /// Current transfer counter
            /// </summary>
            private byte counter = byte.MaxValue;

            /// <summary>
            /// Outgoing message queue
            /// </summary>
            private Queue<RequestMessage> outgoing = new Queue<RequestMessage>();

            /// <summary>
            /// Outgoing query pending list
            /// </summary>
            private List<ProtocolPipeQueryData> pending = new List<ProtocolPipeQueryData>();

            /// <summary>
            /// Asserts that next search happens
            /// </summary>
            private bool search = false;

            /// <summary>
            /// Socket error event
            /// </summary>
            public event Action<SocketErrorEvent> OnSocketError = e => { };

            /// <summary>
            /// Constructor function
            /// </summary>
            /// <param name="socket">Protocol socket</param>
            public ProtocolPipe(ProtocolSocket socket)
            {
                Socket = socket;
            }

            /// <summary>
            /// Thread execution punctuation
            /// </summary>
            protected override void ExecuteTask()
            {
                // Open and initialize the communication port
                if (!Socket.Port.Active)
                {
                    // If the port cannot be opened the thread ends at once, so no request queued
                    // before this point is ever sent and waiting callers fail only once Running
                    // turns false.
                    try
                    {
                        Socket.Initialize();
                    }
                    catch (Exception e)
                    {
                        // Socket errors go out as events to subscribed listeners instead of being
                        // thrown, so one failing port never kills the exchange loop itself.
                        OnSocketError(new SocketErrorEvent(this, e));
                        return;
                    }
                }

                // Socket is observed
                Socket.Subscribe(this);

                // Message Exchange
                while (!Terminating)
                {
                    // Assert that the next search occurs
                    if (search)
                    {
                        // The search runs on this thread, between sends and receives, so it never
                        // overlaps a transfer; InvokeSearch only raises the flag.
                        try
                        {
                            Socket.Search();
                        }
                        catch (Exception e)
                        {
                            OnSocketError(new SocketErrorEvent(this, e));
                        }
                        finally
                        {
                            // The flag is cleared in finally, so a failed search is not retried on
                            // every pass; a new InvokeSearch call is needed.
                            search = false;
                        }
                    }

                    // Send all outgoing requests
                    while (outgoing.Count > 0)
                    {
                        // Dequeue next request
                        RequestMessage request;
                        // Count is read outside the lock, which is enough here because this thread
                        // is the only one that dequeues in the loop; the lock guards against
                        // concurrent Enqueue calls.
                        lock (outgoing)
                        {
                            request = outgoing.Dequeue();
                        }

                        // Send the request
                        try
                        {
                            Socket.Send(request);
                        }
                        catch (Exception e)
                        {
                            OnSocketError(new SocketErrorEvent(this, e));
                            // A query whose send failed is marked Skip so that its waiting caller
                            // in QueryCommand wakes up and throws QueryDropped instead of waiting
                            // forever.
                            if (request is ProtocolPipeQueryData)
                                (request as ProtocolPipeQueryData).State = ProtocolPipeQueryState.Skip;
                            // The loop goes on with the next request, so one failed send does not
                            // block the rest of the queue.
                            continue;
                        }
                    }

                    // Call the socket to receive a response
                    try
                    {
                        ResponseMessage response;
                        // While responses keep arriving the loop yields with Sleep(0) to drain
                        // them fast; when nothing came it sleeps 1 ms to avoid spinning a core.
                        Thread.Sleep(Socket.Receive(out response) ? 0 : 1);
                    }
                    catch (Exception e)
                    {
                        OnSocketError(new SocketErrorEvent(this, e));
                        // After a receive fault the loop backs off one second so that a broken
                        // link does not flood listeners with error events.
                        Thread.Sleep(1000);
                    }

                    // Timeout all pending queries
                    if (pending.Count > 0)
                    {
                        lock (pending)
                        {
                            // Deadlines are only checked once per loop pass, so a timeout can fire
                            // later than its deadline by up to one pass, which can be a second
                            // after a receive fault.
                            pending.FindAll(i => i.State == ProtocolPipeQueryState.Pending && i.Deadline < DateTime.Now).ForEach(i => i.State = ProtocolPipeQueryState.Timeout);
                            // Every query that has left Pending (success, skip or timeout) is
                            // dropped here, so the list only holds queries still waiting; the
                            // callers keep their own references.
                            pending.RemoveAll(i => i.State != ProtocolPipeQueryState.Pending);
                        }
                    }
                }

                // Socket is unobserved
                Socket.Unsubscribe(this);

                // Closing the communication port
                if (Socket.Port.Active)
                {
                    try
                    {
                        Socket.Deinitialize();
                    }
                    catch (Exception e)
                    {
                        OnSocketError(new SocketErrorEvent(this, e));
                    }
                }
            }

            /// <summary>
            /// Handles socket events
            /// </summary>
            /// <param name="e">Current socket event</param>
            public void OnEvent(TimeEvent e)
            {
                // Socket send event
                if (e is ProtocolSocket.SendEvent && (e as ProtocolSocket.SendEvent).Request is ProtocolPipeQueryData)
                {
                    // Send events arrive from the socket while Send runs, so this fills in
                    // counter, deadline and state before the query becomes visible in the pending
                    // list.
                    ProtocolPipeQueryData query = (e as ProtocolSocket.SendEvent).Request as ProtocolPipeQueryData;

                    // Assign next available transfer counter
                    query.Counter = counter;

                    // Set the query timeout according to the peripheral's processing time
                    query.Deadline = DateTime.Now.AddMilliseconds(query.Processing + 1000);

                    // Set the query state to pending
                    query.State = ProtocolPipeQueryState.Pending;

                    // Add the query to the pending list
                    lock (pending)
                    {
                        // Only one query per address may be pending; an older one to the same
                        // address is skipped, so its caller throws QueryDropped rather than taking
                        // the newer response.
                        pending.FindAll(i => i.State == ProtocolPipeQueryState.Pending && i.Address == query.Address).ForEach(i => i.State = ProtocolPipeQueryState.Skip);
                        // The new query is added after older ones are skipped, so it is never
                        // skipped by its own step.
                        pending.Add(query);
                    }
                }

                // Socket receive event
                else if (e is ProtocolSocket.ReceiveEvent && pending.Count > 0)
                {
                    // Trigger pending queries awaiting this response
                    lock (pending)
                    {
                        // One response can complete several pending queries in one pass, because
                        // every pending entry is tested.
                        foreach (ProtocolPipeQueryData i in pending)
                        {
                            if (i.State == ProtocolPipeQueryState.Pending)
                            {
                                // A pending query also completes when its stored counter no
                                // longer equals the current transfer counter and the response
                                // comes from the query's own address, even if CanTrigger
                                // rejects it.
                                if (i.CanTrigger((e as ProtocolSocket.ReceiveEvent).Response) || (i.Counter != counter && (e as ProtocolSocket.ReceiveEvent).Response.Address == i.Address))
                                {
                                    i.Response = (e as ProtocolSocket.ReceiveEvent).Response;
                                    i.State = ProtocolPipeQueryState.Success;
                                }
                            }
                        }
                    }
                }

                // Socket search event
                else if (e is ProtocolSocket.SearchEvent)
                {
                    // Skip all outgoing requests
                    lock (outgoing)
                    {
                        // A search makes queued requests pointless, so every queued query is
                        // marked Skip and its caller throws QueryDropped; plain commands are
                        // dropped without notice.
                        while (outgoing.Count > 0)
                        {
                            RequestMessage request = outgoing.Dequeue();
                            if (request is ProtocolPipeQueryData)
                                (request as ProtocolPipeQueryData).State = ProtocolPipeQueryState.Skip;
                        }
                    }

                    // Skip all outgoing query responses
                     lock (pending)
                     {
                         // Pending queries are skipped too, since their replies cannot be matched
                         // once the search has started.
                         pending.FindAll(i => i.State == ProtocolPipeQueryState.Pending).ForEach(i => i.State = ProtocolPipeQueryState.Skip);
                     }
                }

                // Socket counter change event
                else if (e is ProfibusSocket.CounterChangeEvent)
                {
                    // The counter set here is stamped on queries sent after this point and is what
                    // the receive branch compares against.
                    counter = (e as ProfibusSocket.CounterChangeEvent).Counter;
                }
            }

            /// <summary>
            /// Invokes the next search for peripheral modules
            /// </summary>
            public void InvokeSearch()
            {
                // The flag is only read by the exchange thread, so the search runs on its next
                // pass and only while the thread is running.
                search = true;
            }

            /// <summary>
            /// Enqueues a request messages
            /// </summary>
            /// <param name="request">Request to enqueue</param>
            public void SendCommand(RequestMessage request)
            {
                // Add request to the outgoing queue
                lock (outgoing)
                {
                    outgoing.Enqueue(request);
                }
            }

            /// <summary>
            /// Enqueues a request message and waits for its response
            /// </summary>
            /// <param name="request">request to enqueue</param>
            /// <param name="repeat">Number of repetitions in case of an error response or timeout</param>
            /// <returns>Peripheral response</returns>
            public ResponseMessage QueryCommand(RequestMessage request, byte repeat)
            {
                // The request is wrapped so the caller and the exchange thread share one object
                // for state and response; the original request is never changed.
                ProtocolPipeQueryData query = new ProtocolPipeQueryData(request);

                // Add the query to the pending list to correlate responses
                lock (outgoing)
                {
                    outgoing.Enqueue(query);
                }

                // Busy wait for the query (bad, but it works)
                while (query.State <= ProtocolPipeQueryState.Pending)
                    if (Running) Thread.Sleep(0);
                    else throw new ErrorInfo(Localizer.GetString(ProtocolPipeErrorCode.NoMessageExchange, request.Address));

                // Repeat query manually in case of a timeout
                if (query.State == ProtocolPipeQueryState.Timeout)
                {
                    // Only timeouts are retried; a skipped query throws at once. With repeat 2 a
                    // silent module is asked three times, each time with a fresh wrapper and
                    // deadline.
                    if (repeat > 0)
                        return QueryCommand(request, --repeat);
                    else
                        throw new ErrorInfo(Localizer.GetString(ProtocolPipeErrorCode.NoResponse, request.Address, request.Command));
                }
                // Command omitted
                else if (query.State == ProtocolPipeQueryState.Skip)
                    throw new ErrorInfo(Localizer.GetString(ProtocolPipeErrorCode.QueryDropped, request.Command, request.Address));

                // Seccessfull query
                return query.Response;
            }

            /// <summary>
            /// Enqueues a request message and waits for its response
            /// </summary>
            /// <param name="request">request to enqueue</param>
            /// <returns>Peripheral response</returns>
            public ResponseMessage QueryCommand(RequestMessage request)
            {
                // With no repeats a single timeout throws NoResponse.
                return QueryCommand(request, 0);
            }

            /// <summary>
            /// Enqueues a request message, waits for its response and throws on an error response
            /// </summary>
            /// <param name="request">request to enqueue</param>
            /// <param name="repeat">Number of repetitions in case of an error response or timeout</param>
            /// <returns>Peripheral response</returns>
            public ResponseMessage ExecuteCommand(RequestMessage request, byte repeat)
            {
                // Try query the peripheral
                ResponseMessage response = QueryCommand(request, repeat);

                // Error response
                if (response is ErrorNotification && request.Command != SmpCmdCode.CMD_FAST_STOP &&
                    (request.Command != SmpCmdCode.CMD_HWTEST || request.Data.Length != 2 || BitConverter.ToUInt16(request.Data, 0) != 0xFFFF))
                {
                    // Error replies throw for every command except fast stop, and except a
                    // hardware test whose payload is exactly two bytes reading 0xFFFF as UInt16;
                    // those return the ErrorNotification to the caller.
                    throw new ErrorInfo(Localizer.GetString(ProtocolPipeErrorCode.ErrorResponse, request.Address, request.Command, (response as ErrorNotification).Error));
                }

                // Success
                return response;
            }

            /// <summary>
            /// Enqueues a request message, waits for its response and throws on an error response
            /// </summary>
            /// <param name="request">request to enqueue</param>
            /// <returns>Peripheral response</returns>
            public ResponseMessage ExecuteCommand(RequestMessage request)
            {
                // With no repeats a single timeout throws NoResponse.
                return ExecuteCommand(request, 0);
            }

            /// <summary>
            /// Subscribes observer
            /// </summary>
            /// <param name="listener">Observer to subscribe</param>
            override public void Subscribe(IListener listener)
            {
                base.Subscribe(listener);
                // Listeners of the base get socket error events as well, so one subscription
                // covers both sources.
                OnSocketError += listener.OnEvent;
            }

            /// <summary>
            /// Unsubscribes observer
            /// </summary>
            /// <param name="listener">Observer to unsubscribe</param>
            override public void Unsubscribe(IListener listener)
            {
                base.Unsubscribe(listener);
                // Both subscriptions are dropped together, mirroring Subscribe.
                OnSocketError -= listener.OnEvent;
            }
        }

        /// <summary>
        /// Query state
        /// </summary>
        enum ProtocolPipeQueryState : byte
        {
            /// <summary>
            /// QueryCommand waits while State is at most Pending, so Ready and Pending must stay
            /// the two lowest values and the end states must lie above them.
            /// </summary>
            Ready = 0,
            Pending = 1,
            Success = 2,
            Skip = 3,
            Timeout = 4,
        }

        /// <summary>
        /// Query data entity
        /// </summary>
        class ProtocolPipeQueryData : RequestMessage
        {
            /// <summary>
            /// Data exchange state
            /// </summary>
            public ProtocolPipeQueryState State { get; set; }

            /// <summary>
            /// Communication transfer counter
            /// </summary>
            public byte Counter { get; set; }

            /// <summary>
            /// Respond deadline
            /// </summary>
            public DateTime Deadline { get; set; }

            /// <summary>
            /// Queried response
            /// </summary>
            public ResponseMessage Response { get; set; }

            /// <summary>
            /// Constructor function
            /// </summary>
            /// <param name="request">Request to query</param>
            public ProtocolPipeQueryData(RequestMessage request) : base(request.Address, request.Command, request.Data)
            {
                // A new query starts Ready and becomes Pending only when the socket raises its
                // send event.
                State = ProtocolPipeQueryState.Ready;
            }
        }

        /// <summary>
        /// Peripheral module response
        /// </summary>
        public class ModuleInfo : ResponseMessage
        {
            /// <summary>
            /// Type name string
            /// </summary>
            public string TypeName { get { return Strings.FromNullTerminated(Data, 0, 8); } }

            /// <summary>
            /// Order number
            /// </summary>
            public UInt32 OrderNumber { get { return BitConverter.ToUInt32(Data, 8); } }

            /// <summary>
            /// Communication protocol version
            /// </summary>
            public UInt16 ProtocolVersion { get { return BitConverter.ToUInt16(Data, 14); } }

            /// <summary>
            /// Hardware version
            /// </summary>
            public UInt16 HardwareVersion { get { return BitConverter.ToUInt16(Data, 16); } }

            /// <summary>
            /// Firmware version
            /// </summary>
            public UInt16 FirmwareVersion { get { return BitConverter.ToUInt16(Data, 12); } }

            /// <summary>
            /// Firmware timestamp string
            /// </summary>
            public string FirmwareTimestamp { get { return Strings.FromNullTerminated(Data, 18, Data.Length - 22); } }

            /// <summary>
            /// Firmware identifier string
            /// </summary>
            public string FirmwareIdentifier { get { return Strings.FromNullTerminated(Data, Data.Length - 4, 4); } }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="address">Peripheral address</param>
            /// <param name="command">SMP command code</param>
            /// <param name="data">Data payload</param>
            /// <param name="offset">Offset in the data array</param>
            /// <param name="length">Data size</param>
            private ModuleInfo(byte address, SmpCmdCode command, byte[] data, int offset, int length) :
                base(address, command, data, offset, length)
            {
            }

            /// <summary>
            /// String representation
            /// </summary>
            /// <returns>String representation</returns>
            override public string ToString()
            {
                return Strings.WordSequence(GetType().Name, Address, TypeName, OrderNumber, ProtocolVersion, HardwareVersion, FirmwareVersion, FirmwareTimestamp, FirmwareIdentifier);
            }
            /// <summary>
            /// Instance factory
            /// </summary>
            /// <param name="address">Peripheral address</param>
            /// <param name="command">SMP command code</param>
            /// <param name="data">Data payload</param>
            /// <param name="offset">Offset in the data array</param>
            /// <param name="length">Data size</param>
            /// <param name="response">Resulting response</param>
            /// <returns>True on success, false otherwise</returns>
            new static public bool TryCreate(byte address, SmpCmdCode command, byte[] data, int offset, int length, out ResponseMessage response)
            {
                response = null;
                // Only GET_CONFIG replies of 42 to 44 bytes become ModuleInfo; other lengths fall
                // through to other factories. The field offsets below depend on that range, with
                // the timestamp covering whatever lies between byte 18 and the last 4 bytes.
                if (command == SmpCmdCode.GET_CONFIG && length >= 42 && length <= 44)
                    response = new ModuleInfo(address, command, data, offset, length);
                return response != null;
            }
        }
    }
}
