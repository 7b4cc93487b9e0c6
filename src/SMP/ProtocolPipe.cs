/*
 * Runs the message exchange on a worker thread: callers queue requests, and the thread sends them,
 * polls the socket for responses and expires waiting queries. The pipe subscribes itself to the
 * socket's events. A send event makes a query Pending with a deadline, a receive event completes
 * matching queries, a search event drops all queued and pending work, and a counter change from a
 * ProfibusSocket updates the counter used to complete queries. QueryCommand blocks its caller
 * until the query leaves Pending, retries timeouts as often as asked, and turns other failures
 * into errors.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Selvinex.Common;
using System.Runtime.ExceptionServices;

namespace Selvinex.SMP
{
    public class ProtocolPipe : TaskThread, IListener
  {
    public ProtocolSocket Socket { get; private set; }

    /// <summary>
    /// Last counter reported by a ProfibusSocket.CounterChangeEvent, starting at 255. Each query
    /// records it when sent, and a later change completes the query on a response from its address.
    /// </summary>
    private byte counter = byte.MaxValue;

    /// <summary>
    /// Set by InvokeSearch from any thread and cleared by the worker after one search attempt.
    /// </summary>
    private bool search;

    /// <summary>
    /// Requests waiting to be sent; callers enqueue and the worker dequeues, both under a lock on
    /// the queue.
    /// </summary>
    private readonly Queue<RequestMessage> outgoing = new Queue<RequestMessage>();

    /// <summary>
    /// Queries sent but not yet finished, guarded by a lock on the list. Entries leave it on the
    /// worker's next pass once their state is no longer Pending.
    /// </summary>
    private readonly List<ProtocolPipeQueryData> pending = new List<ProtocolPipeQueryData>();

    private readonly static LocalizerText TEXT_NO_MESSAGE_EXCHANGE = ("The message exchange with the module {0} is not running!", "Der Nachrichtenaustausch mit dem Modul {0} läuft nicht!");
    private readonly static LocalizerText TEXT_NO_RESPONSE = ("The module {0} does not respond the command {1}!", "Das Modul {0} antwortet auf das Kommando {1} nicht!");
    private readonly static LocalizerText TEXT_QUERY_DROPPED = ("The query {0} to the module {1} is dropped", "Die Anfrage {0} zum Modul {1} ist verworfen!");
    private readonly static LocalizerText TEXT_ERROR_RESPONSE = ("The module {0} responds the command {1} with the error {2}!", "Das Modul {0} antwortet auf das Kommando {1} mit dem Fehler {2}!");

    public event Action<ProtocolPipe.SocketErrorEvent> OnSocketError = a => {};

    public ProtocolPipe(ProtocolSocket socket)
    {
      this.Socket = socket;
    }

    /// <summary>
    /// If the port is inactive, the socket is initialized first, and a failure ends the task after
    /// an error event. Each pass runs a requested search, sends all queued requests, performs one
    /// receive and then expires queries. Exceptions are reported through OnSocketError and do not
    /// end the loop.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void ExecuteTask()
    {
      if (!this.Socket.Port.Active)
      {
        try
        {
          this.Socket.Initialize();
        }
        catch (Exception ex)
        {
          this.OnSocketError(new ProtocolPipe.SocketErrorEvent(this, ex));
          return;
        }
      }
      // From here OnEvent receives the socket's events, and those events drive the query states.
      this.Socket.Subscribe(this);
      while (!this.Terminating)
      {
        if (this.search)
        {
          try
          {
            this.Socket.Search();
          }
          catch (Exception ex)
          {
            this.OnSocketError(new ProtocolPipe.SocketErrorEvent(this, ex));
          }
          finally
          {
            this.search = false;
          }
        }
        while (this.outgoing.Count > 0)
        {
          RequestMessage request;
          lock (this.outgoing)
            request = this.outgoing.Dequeue();
          try
          {
            this.Socket.Send(request);
          }
          catch (Exception ex)
          {
            this.OnSocketError(new ProtocolPipe.SocketErrorEvent(this, ex));
            // A query that could not be sent is marked Skip so its caller stops waiting.
            if (request is ProtocolPipeQueryData)
              (request as ProtocolPipeQueryData).State = ProtocolPipeQueryState.Skip;
          }
        }
        try
        {
          ResponseMessage response;
          // Sleeps 0 ms after a response so the socket is drained quickly, and 1 ms when idle; a
          // receive failure backs off for one second.
          Thread.Sleep(this.Socket.Receive(out response) ? 0 : 1);
        }
        catch (Exception ex)
        {
          this.OnSocketError(new ProtocolPipe.SocketErrorEvent(this, ex));
          Thread.Sleep(1000);
        }
        if (this.pending.Count > 0)
        {
          lock (this.pending)
          {
            // Pending queries past their Deadline become Timeout. Then every entry no longer
            // Pending is removed, whatever its final state.
            this.pending.FindAll(i =>
            {
              if (i.State == ProtocolPipeQueryState.Pending)
                return i.Deadline < DateTime.Now;
              return false;
            }).ForEach(i => i.State = ProtocolPipeQueryState.Timeout);
            this.pending.RemoveAll(i => i.State != ProtocolPipeQueryState.Pending);
          }
        }
      }
      this.Socket.Unsubscribe(this);
      if (!this.Socket.Port.Active)
      {
        return;
      }
      try
      {
        this.Socket.Deinitialize();
      }
      catch (Exception ex)
      {
        this.OnSocketError(new ProtocolPipe.SocketErrorEvent(this, ex));
      }
    }

    /// <summary>
    /// Runs on whichever thread raises the socket event.
    /// </summary>
    public void OnEvent(TimeEvent e)
    {
      if (e is ProtocolSocket.SendEvent && (e as ProtocolSocket.SendEvent).Request is ProtocolPipeQueryData)
      {
        ProtocolPipeQueryData query = (e as ProtocolSocket.SendEvent).Request as ProtocolPipeQueryData;
        // Records the counter at send time. The deadline is the request's Processing time plus one
        // second, so 500 ms of processing gives 1.5 s.
        query.Counter = this.counter;
        query.Deadline = DateTime.Now.AddMilliseconds(query.Processing + 1000);
        query.State = ProtocolPipeQueryState.Pending;
        lock (this.pending)
        {
          // Only one query per module stays pending: older pending queries to the same address are
          // marked Skip, and their callers get the dropped error.
          this.pending.FindAll(i => i.State == ProtocolPipeQueryState.Pending && i.Address == query.Address).ForEach(i => i.State = ProtocolPipeQueryState.Skip);
          this.pending.Add(query);
        }
      }
      else if (e is ProtocolSocket.ReceiveEvent && this.pending.Count > 0)
      {
        lock (this.pending)
        {
          ResponseMessage response = (e as ProtocolSocket.ReceiveEvent).Response;
          foreach (ProtocolPipeQueryData query in this.pending)
          {
            // A pending query completes when CanTrigger accepts the response or when the counter
            // has changed since it was sent and the response is from the query's own address.
            if (query.State == ProtocolPipeQueryState.Pending && (query.CanTrigger(response) || (query.Counter != this.counter && response.Address == query.Address)))
            {
              query.Response = response;
              query.State = ProtocolPipeQueryState.Success;
            }
          }
        }
      }
      else if (e is ProtocolSocket.SearchEvent)
      {
        // Queued plain requests are discarded, while queued queries and all pending queries are
        // marked Skip.
        lock (this.outgoing)
        {
          while (this.outgoing.Count > 0)
          {
            RequestMessage request = this.outgoing.Dequeue();
            if (request is ProtocolPipeQueryData)
              (request as ProtocolPipeQueryData).State = ProtocolPipeQueryState.Skip;
          }
        }
        lock (this.pending)
          this.pending.FindAll(i => i.State == ProtocolPipeQueryState.Pending).ForEach(i => i.State = ProtocolPipeQueryState.Skip);
      }
      else if (e is ProfibusSocket.CounterChangeEvent)
        this.counter = (e as ProfibusSocket.CounterChangeEvent).Counter;
    }

    public void InvokeSearch()
    {
      this.search = true;
    }

    /// <summary>
    /// Nothing waits for a response, and plain requests never enter the pending list.
    /// </summary>
    public void SendCommand(RequestMessage request)
    {
      lock (this.outgoing)
        this.outgoing.Enqueue(request);
    }

        /// <summary>
        /// Wraps the request in a fresh query, queues it and spins until the state passes Pending,
        /// throwing if the pipe stops running. A Timeout is retried recursively with repeat - 1, so
        /// repeat 2 allows three attempts. Skip throws the dropped error, and Success returns the
        /// stored response.
        /// </summary>
        public ResponseMessage QueryCommand(RequestMessage request, byte repeat)
    {
      ProtocolPipeQueryData query = new ProtocolPipeQueryData(request);
      lock (this.outgoing)
        this.outgoing.Enqueue(query);
      // The loop relies on Ready and Pending ordering below the final states.
      for (; query.State <= ProtocolPipeQueryState.Pending; Thread.Sleep(0))
        if (!this.Running)
          throw new ErrorInfo(Localizer.GetString(ProtocolPipe.TEXT_NO_MESSAGE_EXCHANGE, new object[1]{ request.Address }));
      if (query.State == ProtocolPipeQueryState.Timeout)
      {
        if (repeat > 0)
          return this.QueryCommand(request, repeat = (byte)(repeat - 1));
        throw new ErrorInfo(Localizer.GetString(ProtocolPipe.TEXT_NO_RESPONSE, new object[2]{ request.Address, request.Command }));
      }
      if (query.State == ProtocolPipeQueryState.Skip)
        throw new ErrorInfo(Localizer.GetString(ProtocolPipe.TEXT_QUERY_DROPPED, new object[2]{ request.Command, request.Address }));
      return query.Response;
    }

    /// <summary>
    /// This is a synchronous method to retrieve a module response.
    /// An <see cref="T:Selvinex.Common.ErrorInfo" /> exception will be thrown if the module doesn't respond.
    /// </summary>
    /// <param name="request">The command request.</param>
    public ResponseMessage QueryCommand(RequestMessage request)
    {
      return this.QueryCommand(request, (byte) 0);
    }

    /// <summary>
    /// Like QueryCommand, but an ErrorNotification response throws. The exceptions are
    /// CMD_FAST_STOP and CMD_HWTEST whose data is exactly two bytes reading ushort.MaxValue; for
    /// those the notification is returned.
    /// </summary>
    public ResponseMessage ExecuteCommand(RequestMessage request, byte repeat)
    {
      ResponseMessage response = this.QueryCommand(request, repeat);
      if (response is ErrorNotification && request.Command != SmpCmdCode.CMD_FAST_STOP)
      {
        if (request.Command != SmpCmdCode.CMD_HWTEST || request.Data.Length != 2 || BitConverter.ToUInt16(request.Data, 0) != ushort.MaxValue)
          throw new ErrorInfo(Localizer.GetString(ProtocolPipe.TEXT_ERROR_RESPONSE, new object[3]
          {
            request.Address,
            request.Command,
            (response as ErrorNotification).Error
          }));
      }
      return response;
    }

    /// <summary>
    /// Transmits a request to the module and retrieves its response.
    /// An <see cref="T:Selvinex.Common.ErrorInfo" /> exception will be thrown if the module doesn't respond or provides a module error code.
    /// </summary>
    /// <param name="request">The command request.</param>
    public ResponseMessage ExecuteCommand(RequestMessage request)
    {
      return this.ExecuteCommand(request, (byte) 0);
    }

    public override void Subscribe(IListener listener)
    {
      base.Subscribe(listener);
      this.OnSocketError += new Action<ProtocolPipe.SocketErrorEvent>(listener.OnEvent);
    }

    public override void Unsubscribe(IListener listener)
    {
      base.Unsubscribe(listener);
      this.OnSocketError -= new Action<ProtocolPipe.SocketErrorEvent>(listener.OnEvent);
    }

    /// <summary>
    /// Wraps an exception caught on the worker thread; ToString appends its Message.
    /// </summary>
    public class SocketErrorEvent : TimeEvent
    {
      public Exception Fault { get; private set; }

      internal SocketErrorEvent(ProtocolPipe pipe, Exception fault)
        : base(pipe)
      {
        this.Fault = fault;
      }

      public override string ToString()
      {
        return Strings.WordSequence(new object[2]{ base.ToString(), this.Fault.Message });
      }
    }
  }
  /// <summary>
  /// A copy of the request that also carries its waiting state: Ready when created, Pending once
  /// sent, then Success, Timeout or Skip. Counter and Deadline are set at send time, and Response
  /// is set on success.
  /// </summary>
  class ProtocolPipeQueryData : RequestMessage
  {
    public ProtocolPipeQueryState State { get; set; }
    public byte Counter { get; set; }
    public DateTime Deadline { get; set; }
    public ResponseMessage Response { get; set; }

    public ProtocolPipeQueryData(RequestMessage request)
      : base(request.Address, request.Command, request.Data)
    {
      this.State = ProtocolPipeQueryState.Ready;
    }
  }
}
