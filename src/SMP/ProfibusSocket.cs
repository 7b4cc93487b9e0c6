/*
 * Connects the SMP protocol to a Profibus port. At initialization it keeps only slaves with 8-byte
 * output and 16-byte input images and an accepted vendor code, and it holds per-slave state in
 * ProfibusSocketDevice. SendRequest writes a request into one output frame or, when it is too
 * long, into a chain of fragments, and waits for a FRAG_ACK after each fragment except the last.
 * ReceiveResponse polls the slaves in turn, reassembles incoming chains while acknowledging each
 * fragment, interprets plain frames, and raises events when the trailing counter, state or
 * position bytes change. The two methods call each other: acknowledgements are sent from inside
 * ReceiveResponse, and SendRequest polls ReceiveResponse while it waits, parking replies other
 * than the acknowledgement in a shared queue that ReceiveResponse hands out first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.SMP
{

/// <summary>
/// Per-slave state shared by the send, receive and search paths, with one instance per accepted
/// slave created in InitializeSocket.
/// </summary>
internal class ProfibusSocketDevice
{
  
    
  public ProfibusPortSlave Slave
  {
    get;
    private set;
  }

  /// <summary>
  /// Raw input frames of an incoming message being reassembled, with the first fragment at index 0.
  /// The list is emptied on completion, on a broken chain, on expiry, on reset and on search.
  /// </summary>
  public List<byte[]> Fragments
  {
    get;
    private set;
  }

  /// <summary>
  /// Deadline for the next fragment of an incoming chain, set one second after the last accepted
  /// fragment; DateTime.MaxValue means no deadline. It is checked only on polls where the slave
  /// delivers no frame.
  /// </summary>
  public DateTime Expiration
  {
    get;
    set;
  }

  /// <summary>
  /// Last frame written to the slave. Its last byte is incremented to seed the last byte of the
  /// next short frame. Null until the first send.
  /// </summary>
  public byte[] Output
  {
    get;
    set;
  }

  /// <summary>
  /// Clone of the last raw frame read from the slave, valid or not; ReceiveResponse compares the
  /// next frame with it before producing a response.
  /// </summary>
  public byte[] Input
  {
    get;
    set;
  }
  /// <summary>
  /// Last value of the final input byte, starting at 0. A change raises OnCounterChange and also
  /// completes a waiting QueryCommand.
  /// </summary>
  public byte Counter { 
        get;
        set;
  }

    /// <summary>
    /// Last value of the second-to-last input byte; a change raises OnStateChange.
    /// </summary>
    public byte State
    {
        get;
        set;
    }
    /// <summary>
    /// Last Int32 read at Length - 6 of an input frame, updated only when the frame's payload
    /// leaves room for it.
    /// </summary>
    public int Position
    {
        get;
        set;
    }
    public ProfibusSocketDevice(ProfibusPortSlave slave)
  {
    this.Slave = slave;
    this.Fragments = new List<byte[]>();
    // MaxValue marks that no reassembly is running, so the expiry check in ReceiveResponse does
    // nothing.
    this.Expiration = DateTime.MaxValue;
  }
}

    public class ProfibusSocket : FragmentationSocket
  {
    /// <summary>
    /// Accepted slaves in port order. ReceiveResponse polls them round-robin, and every address
    /// lookup searches this list.
    /// </summary>
    private List<ProfibusSocketDevice> devices;

    /// <summary>
    /// Responses from other slaves read while SendRequest waited for an acknowledgement;
    /// ReceiveResponse returns these before polling the bus again.
    /// </summary>
    private Queue<ResponseMessage> responses;

    /// <summary>
    /// Round-robin cursor, post-incremented on each poll and taken modulo the device count, so
    /// polling resumes where the previous call stopped. As a ushort it wraps after 65535.
    /// </summary>
    private ushort access;

    /// <summary>
    /// Event indicates a change of the <see cref="P:Selvinex.SMP.Notification.Counter" />.
    /// </summary>
    public event Action<ProfibusSocket.CounterChangeEvent> OnCounterChange = a => {};

    /// <summary>
    /// Event indicates a change of the <see cref="P:Selvinex.SMP.Notification.State" />.
    /// </summary>
    public event Action<ProfibusSocket.StateChangeEvent> OnStateChange = a => {};

    /// <summary>
    /// Event indicates a change of the <see cref="P:Selvinex.SMP.Notification.Position" />.
    /// </summary>
    public event Action<ProfibusSocket.PositionChangeEvent> OnPositionChange = a => {};
    
        /// <summary>
        /// Event provides information about invalid data are received.
        /// </summary>
        public event Action<ProfibusSocket.DataTrashEvent> OnDataTrash = a => { };

        /// <summary>
        /// Event provides information about trashed fragments.
        /// </summary>
        public event Action<ProfibusSocket.FragmentationTrashEvent> OnFragmentationTrash = a => { };
    
    private readonly static LocalizerText TEXT_NO_SLAVES = ("The bus configuration does not include supported slaves!", "Die Bus-Konfiguration beinhaltet keine unterstützten Slaves!");
    private readonly static LocalizerText TEXT_UNKNOWN_SLAVE = ("An access to the non-configured slave {0}!", "Ein Zugriff auf den nicht konfigurierten Slave {0}!");
    private readonly static LocalizerText TEXT_NO_ACKNOWLEDGE = ("An outgoing fragment is not acknowledged!", "Ein ausgehendes Fragment ist nicht bestätigt!");

    public ProfibusSocket(ProfibusPort port)
    : base(port)
    {
    }

    /// <summary>
    /// Opens the port if needed and rebuilds the device list, which discards all earlier per-slave
    /// state.
    /// </summary>
    protected override void InitializeSocket()
    {
      if (!this.Port.Active)
        this.Port.Open();
      this.devices = new List<ProfibusSocketDevice>();
      this.responses = new Queue<ResponseMessage>();
      foreach (ProfibusPortSlave slave in (this.Port as ProfibusPort).Slaves)
      {
        // A slave is accepted only with exactly 8 output bytes, 16 input bytes and a Vendor in the
        // listed set; the frame handling in SendRequest and ReceiveResponse works with these image
        // sizes.
        if (slave.OutputLength == 8 && slave.InputLength == 16 && Array.Exists<ushort>(new ushort[4]{2833, 3333, 3475, 3776}, i => i == slave.Vendor))
          this.devices.Add(new ProfibusSocketDevice(slave));
      }
      // Throws when no slave qualifies, so later code can rely on at least one device;
      // ReceiveResponse divides by the count.
      if (this.devices.Count == 0)
        throw new ErrorInfo(Localizer.GetString(ProfibusSocket.TEXT_NO_SLAVES));
    }

    /// <summary>
    /// Clears buffered port data, partial reassemblies and parked responses. Unlike
    /// FlushFragmentation it raises no trash events, and Output, Input, Counter, State and Position
    /// are kept.
    /// </summary>
    protected override void ResetSocket()
    {
      this.Port.Flush();
      foreach (ProfibusSocketDevice device in this.devices)
      {
        device.Fragments.Clear();
      }
      this.responses.Clear();
    }

    /// <summary>
    /// Output frames hold a length in byte 0, a command or fragment marker in byte 1, and the
    /// payload after that. Short requests go out as a single frame, longer ones as a chain of
    /// fragments.
    /// </summary>
    protected override void SendRequest(RequestMessage request)
    {
      // Throws for an address that InitializeSocket did not accept.
      ProfibusSocketDevice device = this.devices.Find(i => i.Slave.Address == request.Address);
      if (device == null)
        throw new ErrorInfo(Localizer.GetString(ProfibusSocket.TEXT_UNKNOWN_SLAVE, new object[1]{ request.Address }));
      byte[] frame = new byte[device.Slave.OutputLength];
      // The request fits when the data leaves room for the length and command bytes, e.g. up to 6
      // data bytes in an 8-byte output.
      if (request.Data.Length <= frame.Length - 2)
      {
        // The length counts the command byte plus the data, so 3 data bytes give 4.
        frame[0] = (byte) (request.Data.Length + 1);
        frame[1] = (byte) request.Command;
        Buffer.BlockCopy(request.Data, 0, frame, 2, request.Data.Length);
        // If the data leaves the last byte unused, that byte becomes the previous frame's last
        // byte plus one (wrapping at 255), so two identical requests still produce different
        // frames. The increment also changes the old Output array in place.
        if (request.Data.Length < frame.Length - 2 && device.Output != null)
          frame[frame.Length - 1] = ++device.Output[frame.Length - 1];
        (this.Port as ProfibusPort).Send(device.Slave, frame);
        // Stored so the next send can derive its rolling last byte from it.
        device.Output = frame;
      }
      else
      {
        // Example with 8 output bytes and 12 data bytes: the first fragment carries length 13,
        // marker 132, the command and data 0-4; a middle fragment carries 7, 133 and data 5-10;
        // the last carries 1, 134 and data 11.
        int i = 0;
        do
        {
          // First fragment: the length is the whole data plus the command byte, followed by marker
          // 132, the command in byte 2 and L - 3 data bytes.
          if (i == 0)
          {
            frame[0] = (byte) (request.Data.Length + 1);
            frame[1] = (byte) SmpCmdCode.FRAG_START;
            frame[2] = (byte) request.Command;
            Buffer.BlockCopy(request.Data, i, frame, 3, frame.Length - 3);
            i += frame.Length - 3;
          }
          else if (request.Data.Length - i <= frame.Length - 2)
          {
            // Final fragment, chosen when the rest fits after the two header bytes: the length is
            // the remaining byte count and the marker is 134. Bytes after the copied data keep
            // what the previous fragment left in the reused array.
            frame[0] = (byte) (request.Data.Length - i);
            frame[1] = (byte) SmpCmdCode.FRAG_END;
            Buffer.BlockCopy(request.Data, i, frame, 2, request.Data.Length - i);
            i = request.Data.Length;
          }
          else
          {
            // Middle fragment: the length is again the count still to send, including this
            // fragment, with marker 133 and L - 2 data bytes. ReceiveResponse applies the same
            // count rule to incoming chains.
            frame[0] = (byte) (request.Data.Length - i);
            frame[1] = (byte) SmpCmdCode.FRAG_MIDDLE;
            Buffer.BlockCopy(request.Data, i, frame, 2, frame.Length - 2);
            i += frame.Length - 2;
          }
          (this.Port as ProfibusPort).Send(device.Slave, frame);
          device.Output = frame;
          // Each fragment except the final one must be acknowledged within 500 ms by a one-byte
          // FRAG_ACK from this slave that echoes the fragment's length byte. Otherwise ErrorInfo
          // is thrown and the rest of the chain is not sent.
          if (frame[1] != (byte) SmpCmdCode.FRAG_END)
          {
            DateTime deadline = DateTime.Now.AddMilliseconds(500.0);
            List<ResponseMessage> deferred = new List<ResponseMessage>();
            ResponseMessage response;
            do
            {
              if (deadline <= DateTime.Now)
              {
                deferred.ForEach(this.responses.Enqueue);
                throw new ErrorInfo(Localizer.GetString(ProfibusSocket.TEXT_NO_ACKNOWLEDGE));
              }
              Thread.Sleep(1);
              // Polling goes through ReceiveResponse, so incoming fragments and events are
              // processed while waiting. Replies other than an acknowledgement from this slave are
              // held and parked once the wait ends, so ReceiveResponse hands them out later.
              this.ReceiveResponse(out response);
              if (response != null && (response.Address != device.Slave.Address || response.Command != SmpCmdCode.FRAG_ACK))
              {
                deferred.Add(response);
                response = null;
              }
            }
            while (response == null || response.Data.Length != 1 || (response.Command != SmpCmdCode.FRAG_ACK || response.Data[0] != frame[0]));
            deferred.ForEach(this.responses.Enqueue);
          }
        }
        while (i < request.Data.Length);
      }
    }

    /// <summary>
    /// Returns a parked response if there is one. Otherwise it polls each device at most once,
    /// starting after the last one polled, and stops at the first frame that completes a response;
    /// response stays null when none does. Input frames hold the length in byte 0, a command or
    /// marker in byte 1, the payload from byte 2, the state in the second-to-last byte and the
    /// counter in the last byte.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Provide a monolithic implementation of the complete IO processing.")]
    protected override void ReceiveResponse(out ResponseMessage response)
    {
      response = this.responses.Count > 0 ? this.responses.Dequeue() : null;
      for (int index = 0; index < this.devices.Count && response == null; ++index)
      {
        ProfibusSocketDevice device = this.devices[this.access++ % this.devices.Count];
        byte[] frame;
        if ((this.Port as ProfibusPort).Receive(device.Slave, out frame))
        {
          if (FragmentationSocket.ValidFragment(frame, device.Slave.InputLength))
          {
            // Start of an incoming chain: any unfinished chain is reported as trash, the frame is
            // kept, the one-second expiry starts and the length byte is echoed in a FRAG_ACK. That
            // acknowledgement is a one-byte request, so SendRequest sends it as a single frame
            // without waiting.
            if (frame[1] == (byte) SmpCmdCode.FRAG_START)
            {
              this.FlushFragmentation(device);
              device.Fragments.Add((byte[]) frame.Clone());
              device.Expiration = DateTime.Now.AddSeconds(1.0);
              this.SendRequest(new RequestMessage(device.Slave.Address, SmpCmdCode.FRAG_ACK, new byte[1]
              {
                frame[0]
              }));
            }
            else if (frame[1] == (byte) SmpCmdCode.FRAG_MIDDLE)
            {
              // Continuity rule: the previous fragment's length byte minus this one must equal the
              // previous frame's length minus 2. With 16 input bytes and 30 data bytes, the first
              // fragment reads 31 and carries the command plus 13 bytes, so the next must read 17;
              // that one carries 14, so the one after must read 3.
              if (device.Fragments.Count > 0 && device.Fragments[device.Fragments.Count - 1][0] - frame[0] == device.Fragments[device.Fragments.Count - 1].Length - 2)
              {
                device.Fragments.Add((byte[]) frame.Clone());
                device.Expiration = DateTime.Now.AddSeconds(1.0);
                this.SendRequest(new RequestMessage(device.Slave.Address, SmpCmdCode.FRAG_ACK, new byte[1]
                {
                  frame[0]
                }));
              }
              else
              {
                // A middle fragment that breaks the chain, or that arrives with no chain started,
                // is added and then reported as trash together with the rest.
                device.Fragments.Add((byte[]) frame.Clone());
                this.FlushFragmentation(device);
              }
            }
            else if (frame[1] == (byte) SmpCmdCode.FRAG_END)
            {
              if (device.Fragments.Count > 0 && device.Fragments[device.Fragments.Count - 1][0] - frame[0] == device.Fragments[device.Fragments.Count - 1].Length - 2)
              {
                // The first fragment's length byte is the data plus the command, so the buffer
                // holds exactly the data: bytes from index 3 of the first fragment, from index 2
                // of each middle one, and as many bytes of the final one as its length byte gives
                // (13 + 14 + 3 = 30 in the example above). The command is taken from byte 2 of the
                // first fragment.
                byte[] data = new byte[device.Fragments[0][0] - 1];
                int offset = device.Fragments[0].Length - 3;
                Buffer.BlockCopy(device.Fragments[0], 3, data, 0, offset);
                for (int j = 1; j < device.Fragments.Count; ++j)
                {
                  Buffer.BlockCopy(device.Fragments[j], 2, data, offset, device.Fragments[j].Length - 2);
                  offset += device.Fragments[j].Length - 2;
                }
                Buffer.BlockCopy(frame, 2, data, offset, frame[0]);
                response = ResponseMessage.Interpret(device.Slave.Address, (SmpCmdCode) device.Fragments[0][2], data);
                // The completed chain is cleared without trash events. Expiration is left
                // unchanged, so a later expiry finds an empty list and only resets the deadline.
                device.Fragments.Clear();
              }
              else
              {
                device.Fragments.Add((byte[]) frame.Clone());
                this.FlushFragmentation(device);
              }
            }
            else
            {
              // A plain frame ends any chain in progress, which is reported as trash.
              this.FlushFragmentation(device);
              // A response is produced when the counter byte differs from the stored one, when
              // there is no earlier input, or when Bytes.Identical does not match the earlier
              // input over byte0 + 1 bytes. This test must run before Counter is updated below.
              // The payload starts at byte 2 and is byte0 - 1 long, because the length counts the
              // command.
              if (device.Counter != frame[frame.Length - 1] || device.Input == null || !Bytes.Identical(device.Input, frame, frame[0] + 1))
                response = ResponseMessage.Interpret(device.Slave.Address, (SmpCmdCode) frame[1], frame, 2, frame[0] - 1);
              // Each stored value is assigned inside the event argument, before the event is
              // raised, so handlers already see the new value on the device.
              if (device.Counter != frame[frame.Length - 1])
                this.OnCounterChange(new ProfibusSocket.CounterChangeEvent(this, device.Slave, device.Counter = frame[frame.Length - 1]));
              if (device.State != frame[frame.Length - 2])
                this.OnStateChange(new ProfibusSocket.StateChangeEvent(this, device.Slave, device.State = frame[frame.Length - 2]));
              // The Int32 is read only if the payload ends before it. With 16 input bytes the
              // length byte must be at most 9, since 16 - 9 = 7 > 6.
              if (frame.Length - frame[0] > 6 && device.Position != BitConverter.ToInt32(frame, frame.Length - 6))
                this.OnPositionChange(new ProfibusSocket.PositionChangeEvent(this, device.Slave, device.Position = BitConverter.ToInt32(frame, frame.Length - 6)));
                        }
          }
          else if (Array.Exists<byte>(frame, value => value != 0))
            this.OnDataTrash(new ProfibusSocket.DataTrashEvent(this, device.Slave, frame));
          // Every frame read, valid or not, becomes the comparison base for the next one. An
          // all-zero invalid frame raises no DataTrash event but is still stored.
          device.Input = (byte[]) frame.Clone();
        }
        else if (device.Expiration < DateTime.Now)
        {
          // Expiry is noticed only on a poll where the slave delivers nothing; the unfinished
          // chain is then reported as trash and the deadline cleared.
          this.FlushFragmentation(device);
          device.Expiration = DateTime.MaxValue;
        }
      }
    }

    /// <summary>
    /// Sends the request, then waits at least one second, or the request's Processing time if that
    /// is longer. It returns on a received response that CanTrigger accepts, or on any received
    /// response once the slave's counter has changed since the send. response is null on timeout.
    /// </summary>
    protected override void QueryCommand(RequestMessage request, out ResponseMessage response)
    {
      this.Send(request);
      ProfibusSocketDevice device = this.devices.Find(i => i.Slave.Address == request.Address);
      byte counter = device.Counter;
      DateTime deadline = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, 1000));
      while (deadline > DateTime.Now)
      {
        if (this.Receive(out response) && (request.CanTrigger(response) || device.Counter != counter))
          return;
        Thread.Sleep(0);
      }
      response = null;
    }

    /// <summary>
    /// Probes every accepted slave with a length-1 frame (a command and no data) and returns the
    /// addresses whose reply after 50 ms passes ValidFragment. Parked responses and partial chains
    /// are discarded without trash events, and the replies read here are neither interpreted nor
    /// stored in Input.
    /// </summary>
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The serial port must keep active after the method returns.")]
    protected override byte[] SearchMembers(SmpCmdCode command)
    {
      List<byte> addresses = new List<byte>();
      this.responses.Clear();
      foreach (ProfibusSocketDevice device in this.devices)
      {
        device.Fragments.Clear();
        // Errors from one slave are swallowed so the remaining slaves are still probed; the
        // failing slave is left out of the result.
        try
        {
          byte[] frame = new byte[device.Slave.OutputLength];
          frame[0] = 1;
          frame[1] = (byte) command;
          // The same rolling last byte as in SendRequest.
          if (device.Output != null)
            frame[frame.Length - 1] = ++device.Output[frame.Length - 1];
          (this.Port as ProfibusPort).Send(device.Slave, frame);
          device.Output = frame;
          Thread.Sleep(50);
          byte[] input;
          if ((this.Port as ProfibusPort).Receive(device.Slave, out input) && FragmentationSocket.ValidFragment(input, device.Slave.InputLength))
            addresses.Add(device.Slave.Address);
        }
        catch
        {
        }
      }
      return addresses.ToArray();
    }

    /// <summary>
    /// Raises one OnFragmentationTrash per stored frame, oldest first, and leaves the list empty;
    /// an empty list raises nothing.
    /// </summary>
    private void FlushFragmentation(ProfibusSocketDevice device)
    {
      while (device.Fragments.Count > 0)
      {
        this.OnFragmentationTrash(new ProfibusSocket.FragmentationTrashEvent(this, device.Slave, device.Fragments[0]));
        device.Fragments.RemoveAt(0);
      }
    }

    /// <summary>
    /// Adds listener.OnEvent to this class's five events, on top of what the base class subscribes.
    /// Unsubscribe removes the same handlers, because delegates for the same target and method
    /// compare equal.
    /// </summary>
    public override void Subscribe(IListener listener)
    {
      base.Subscribe(listener);
      this.OnCounterChange += new Action<ProfibusSocket.CounterChangeEvent>(listener.OnEvent);
      this.OnStateChange += new Action<ProfibusSocket.StateChangeEvent>(listener.OnEvent);
      this.OnPositionChange += new Action<ProfibusSocket.PositionChangeEvent>(listener.OnEvent);
      this.OnDataTrash += new Action<ProfibusSocket.DataTrashEvent>(listener.OnEvent);
      this.OnFragmentationTrash += new Action<ProfibusSocket.FragmentationTrashEvent>(listener.OnEvent);
    }

        public override void Unsubscribe(IListener listener)
    {
      base.Unsubscribe(listener);
      this.OnCounterChange -= new Action<ProfibusSocket.CounterChangeEvent>(listener.OnEvent);
      this.OnStateChange -= new Action<ProfibusSocket.StateChangeEvent>(listener.OnEvent);
      this.OnPositionChange -= new Action<ProfibusSocket.PositionChangeEvent>(listener.OnEvent);
      this.OnDataTrash -= new Action<ProfibusSocket.DataTrashEvent>(listener.OnEvent);
      this.OnFragmentationTrash -= new Action<ProfibusSocket.FragmentationTrashEvent>(listener.OnEvent);
    }

    /// <summary>
    /// Carries the slave and its new counter value; ToString prints the counter as two hex digits.
    /// </summary>
    public class CounterChangeEvent : TimeEvent
    {
      
      public ProfibusPortSlave Slave
      {
        get;
        private set;
      }

      
      public byte Counter
      {
        get;
        private set;
      }

      [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
      internal CounterChangeEvent(ProfibusSocket socket, ProfibusPortSlave slave, byte counter)
        : base(socket)
      {
        this.Slave = slave;
        this.Counter = counter;
      }

            public override string ToString()
      {
        return Strings.WordSequence(new object[3]{ base.ToString(), this.Slave.Address, this.Counter.ToString("X2") });
      }
    }

    public class StateChangeEvent : TimeEvent
    {
      public ProfibusPortSlave Slave
      {
        get;
        private set;
      }

      public byte State
      {
        get;
        private set;
      }

      [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
      internal StateChangeEvent(ProfibusSocket socket, ProfibusPortSlave slave, byte state)
        : base(socket)
      {
        this.Slave = slave;
        this.State = state;
      }

      public override string ToString()
      {
        return Strings.WordSequence(new object[3]{ base.ToString(), this.Slave.Address, this.State.ToString("X2") });
      }
    }

    /// <summary>
    /// Stores the position as its four BitConverter bytes in machine byte order and prints them as
    /// dash-separated hex.
    /// </summary>
    public class PositionChangeEvent : TimeEvent
    {
      public ProfibusPortSlave Slave
      {
        get;
        private set;
      }

      public byte[] Position
      {
        get;
        private set;
      }

      [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
      internal PositionChangeEvent(ProfibusSocket socket, ProfibusPortSlave slave, int position)
        : base(socket)
      {
        this.Slave = slave;
        this.Position = BitConverter.GetBytes(position);
      }
      
      public override string ToString()
      {
        return Strings.WordSequence(new object[3]{ base.ToString(), this.Slave.Address, BitConverter.ToString(this.Position) });
      }
    }

    /// <summary>
    /// Carries a raw frame that ValidFragment rejected and that held at least one nonzero byte; the
    /// array is the one Receive returned, not a clone.
    /// </summary>
    public class DataTrashEvent : TimeEvent
    {

      public ProfibusPortSlave Slave
      {
        get;
        private set;
      }

      public byte[] Data
      {
        get;
        private set;
      }

      [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
      internal DataTrashEvent(ProfibusSocket socket, ProfibusPortSlave slave, byte[] data)
        : base(socket)
      {
        this.Slave = slave;
        this.Data = data;
      }

      public override string ToString()
      {
        return Strings.WordSequence(new object[3]{ base.ToString(), this.Slave.Address, BitConverter.ToString(this.Data) });
      }
    }

    /// <summary>
    /// Carries one stored fragment, which is a clone made in ReceiveResponse.
    /// </summary>
    public class FragmentationTrashEvent : TimeEvent
    {
      public ProfibusPortSlave Slave
      {
        get;
        private set;
      }

      public byte[] Data
      {
        get;
        private set;
      }

      [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
      internal FragmentationTrashEvent(ProfibusSocket socket, ProfibusPortSlave slave, byte[] data)
        : base(socket)
      {
        this.Slave = slave;
        this.Data = data;
      }

      public override string ToString()
      {
        return Strings.WordSequence(new object[3]{ base.ToString(), this.Slave.Address, BitConverter.ToString(this.Data) });
      }
    }
  }
}
