/*
 * Wraps three kinds of device links behind classes that turn each driver call into a checked
 * operation and then a typed, timestamped event for subscribed listeners. IcamSocket frames ASCII
 * commands over a serial port and splits the incoming byte stream into single-line responses.
 * IolinkPort takes a lock around each cyclic or acyclic call and wraps any failure in a port
 * error. The concrete Iq2Iolink and IxxatCan classes fill in the native calls. Static Find methods
 * scan for attached adapters on a worker thread with a time limit.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Selvinex.Wrapping;
using Selvinex.Common;

namespace Selvinex.IO
{
	public class IcamSocket
	{
		public class InitializeEvent : TimeEvent
		{
			internal InitializeEvent(IcamSocket socket) : base(socket) { }
		}

		public class DeinitializeEvent : TimeEvent
		{
			internal DeinitializeEvent(IcamSocket socket) : base(socket) { }
		}

		public class ResetEvent : TimeEvent
		{
			internal ResetEvent(IcamSocket socket) : base(socket) { }
		}

		public class SendEvent : TimeEvent
		{
			public string Request { get; private set; }

			internal SendEvent(IcamSocket socket, string request) : base(socket)
			{
				Request = request;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Request);
			}
		}

		public class TrashEvent : TimeEvent
		{
			public byte[] Trash { get; private set; }

			internal TrashEvent(IcamSocket socket, byte[] trash) : base(socket)
			{
				Trash = trash;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), BitConverter.ToString(Trash));
			}
		}

		public class ReceiveEvent : TimeEvent
		{
			public string Response { get; private set; }

			internal ReceiveEvent(IcamSocket socket, string response) : base(socket)
			{
				Response = response;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Response);
			}
		}

		public class OverflowEvent : TimeEvent
		{
			public string Channels { get; private set; }

			internal OverflowEvent(IcamSocket socket, string channels) : base(socket)
			{
				Channels = channels;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Channels);
			}
		}

		public class QueryEvent : TimeEvent
		{
			public string Request { get; private set; }

			public string Response { get; private set; }

			internal QueryEvent(IcamSocket socket, string request, string response) : base(socket)
			{
				Request = request;
				Response = response;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Request, Response);
			}
		}

		/// <summary>
		/// Each event starts with an empty handler, so raising it needs no null check even when
		/// nobody has subscribed.
		/// </summary>
		public event Action<InitializeEvent> OnInitialize = a => { };
		public event Action<DeinitializeEvent> OnDeinitialize = a => { };
		public event Action<ResetEvent> OnReset = a => { };
		public event Action<SendEvent> OnSend = a => { };
		public event Action<TrashEvent> OnTrash = a => { };
		public event Action<ReceiveEvent> OnReceive = a => { };
		public event Action<OverflowEvent> OnOverflow = a => { };
		public event Action<QueryEvent> OnQuery = a => { };

		public GenericSerial Port { get; private set; }
		/// <summary>
		/// Holds the bytes received but not yet split into responses; responses longer than 100
		/// bytes without a terminator are discarded as trash.
		/// </summary>
		private readonly byte[] buffer = new byte[100];
		internal readonly DebugLogger logger;
		/// <summary>
		/// Number of valid bytes at the start of buffer, from 0 up to buffer.Length.
		/// </summary>
		private int charge;
		/// <summary>
		/// Time after which a partial, unterminated response in buffer is given up; it is pushed
		/// forward each time new bytes arrive.
		/// </summary>
		private DateTime expiration;
		private static readonly LocalizerText TEXT_INITIALIZE_FAILED = ("Failed to initialize the force sensor interface {0}!", "Fehler beim Initialisieren der Kraftsensor-Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_DEINITIALIZE_FAILED = ("Failed to deinitialize the force sensor interface {0}!", "Fehler beim Deinitialisieren der Kraftsensor-Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_RESET_FAILED = ("Failed to reset buffer of the force sensor interface {0}!", "Fehler beim Leeren des Puffers von der Kraftsensor-Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_SEND_FAILED = ("Failed to send with the force sensor interface {0}!", "Fehler beim Senden mit der Kraftsensor-Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_RECEIVE_FAILED = ("Failed to receive with the force sensor interface {0}!", "Fehler beim Empfangen mit der Kraftsensor-Schnittstelle {0}!");

		public IcamSocket(GenericSerial port)
		{
			logger = new DebugLogger(this);
			Port = port;
		}

		/// <summary>
		/// OnInitialize is raised only after the port opened; any open failure is rethrown as
		/// IcamSocketError naming the channel.
		/// </summary>
		public void Initialize()
		{
			try
			{
				Port.Open();
			}
			catch (Exception e)
			{
				throw new IcamSocketError(TEXT_INITIALIZE_FAILED, this, e);
			}
			OnInitialize(new InitializeEvent(this));
		}

		public void Deinitialize()
		{
			try
			{
				Port.Close();
			}
			catch (Exception e)
			{
				throw new IcamSocketError(TEXT_DEINITIALIZE_FAILED, this, e);
			}
			OnDeinitialize(new DeinitializeEvent(this));
		}

		/// <summary>
		/// Empties the port and also drops any partial response collected so far, so that old bytes
		/// cannot join the next reply.
		/// </summary>
		public void Reset()
		{
			try
			{
				Port.Flush();
			}
			catch (Exception e)
			{
				throw new IcamSocketError(TEXT_RESET_FAILED, this, e);
			}
			charge = 0;
			OnReset(new ResetEvent(this));
		}

		public void Send(string request)
		{
			try
			{
				// Frames the request as ':' + ASCII text + CR LF; characters outside ASCII are
				// encoded as '?' by Encoding.ASCII.
				Port.Send(Bytes.Combine(new byte[] { (byte)':' }, Encoding.ASCII.GetBytes(request), new byte[] { (byte)'\r', (byte)'\n' }));
			}
			catch (Exception e)
			{
				throw new IcamSocketError(TEXT_SEND_FAILED, this, e);
			}
			OnSend(new SendEvent(this, request));
		}

		/// <summary>
		/// Returns at most one response per call, and any bytes after its terminator wait for the
		/// next call; returns false while no complete line is buffered.
		/// </summary>
		public bool Receive(out string response)
		{
			response = null;
			byte[] data;
			try
			{
				// Asks only for as many bytes as still fit, so the copy below can never overrun
				// buffer.
				Port.Receive(buffer.Length - charge, out data);
			}
			catch (Exception e)
			{
				throw new IcamSocketError(TEXT_RECEIVE_FAILED, this, e);
			}
			if (data != null)
			{
				Buffer.BlockCopy(data, 0, buffer, charge, data.Length);
				charge += data.Length;
				// The deadline is the time to transfer a full buffer plus 500 ms, counted from the
				// latest arrival of data.
				expiration = DateTime.Now.AddMilliseconds(Port.TransferTime(buffer.Length) + 500);
			}
			for (var i = 0; i < charge; i++)
			{
				// A line ends at either '\n' or ';'; the preceding '\r' is removed by the Trim
				// below.
				if (buffer[i] == '\n' || buffer[i] == ';')
				{
					response = Strings.FromNullTerminated(buffer, 0, i).Trim();
					// The count argument is evaluated after charge is reduced, so it equals the
					// bytes left after the terminator; for example charge 10 with ';' at index 4
					// moves bytes 5 to 9 to the front and leaves charge 5.
					Buffer.BlockCopy(buffer, i + 1, buffer, 0, charge -= i + 1);
					OnReceive(new ReceiveEvent(this, response));
					return true;
				}
			}
			// && binds tighter than ||: trash is reported when the buffer is full with no
			// terminator, or when bytes are pending and the deadline has passed.
			if ((charge == buffer.Length) || (charge > 0) && (expiration < DateTime.Now))
			{
				OnTrash(new TrashEvent(this, Bytes.Extract(buffer, charge)));
				charge = 0;
			}
			return false;
		}

		/// <summary>
		/// Polls Receive every millisecond for up to one second after sending and returns false if
		/// no reply arrives in that time.
		/// </summary>
		public bool Query(string request, out string response)
		{
			Send(request);
			var deadline = DateTime.Now.AddSeconds(1);
			do
			{
				if (Receive(out response))
				{
					var fields = response.Split(',');
					// A five-field reply with "30" first and "4" fourth is reported as an overflow
					// of the channels in the third field and is not taken as the answer, so
					// polling goes on.
					if ((fields.Length == 5) && (fields[0] == "30") && (fields[3] == "4"))
					{
						OnOverflow(new OverflowEvent(this, fields[2]));
					}
					else
					{
						OnQuery(new QueryEvent(this, request, response));
						return true;
					}
				}
				Thread.Sleep(1);
			}
			while (deadline > DateTime.Now);
			return false;
		}

		public virtual void Subscribe(IListener listener)
		{
			OnInitialize += listener.OnEvent;
			OnDeinitialize += listener.OnEvent;
			OnReset += listener.OnEvent;
			OnSend += listener.OnEvent;
			OnTrash += listener.OnEvent;
			OnReceive += listener.OnEvent;
			OnOverflow += listener.OnEvent;
			OnQuery += listener.OnEvent;
		}

		public virtual void Unsubscribe(IListener listener)
		{
			OnInitialize -= listener.OnEvent;
			OnDeinitialize -= listener.OnEvent;
			OnReset -= listener.OnEvent;
			OnSend -= listener.OnEvent;
			OnTrash -= listener.OnEvent;
			OnReceive -= listener.OnEvent;
			OnOverflow -= listener.OnEvent;
			OnQuery -= listener.OnEvent;
		}
	}

	public class IcamSocketError : ErrorInfo
	{
		public IcamSocket Socket { get; private set; }

		/// <summary>
		/// The message text is formatted with the channel of the socket's port as its argument.
		/// </summary>
		internal IcamSocketError(LocalizerText text, IcamSocket socket, Exception inner) : base(Localizer.GetString(text, socket.Port.Channel), inner)
		{
			Socket = socket;
		}
	}

	public abstract class IolinkPort : CommunicationPort
	{
		public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.IOLink;

		public class SendEvent : TimeEvent
		{
			public byte[] Data { get; private set; }

			internal SendEvent(IolinkPort port, byte[] data) : base(port)
			{
				Data = data;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
			}
		}

		public class ReceiveEvent : TimeEvent
		{
			public byte[] Data { get; private set; }

			internal ReceiveEvent(IolinkPort port, byte[] data) : base(port)
			{
				Data = data;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
			}
		}

		public class NotifyEvent : TimeEvent
		{
			public IolinkPortEventInfo Info { get; private set; }

			internal NotifyEvent(IolinkPort port, IolinkPortEventInfo info) : base(port)
			{
				Info = info;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Info);
			}
		}

		public class WriteEvent : TimeEvent
		{
			public ushort Index { get; private set; }

			public byte Subindex { get; private set; }

			public byte[] Data { get; private set; }

			internal WriteEvent(IolinkPort port, ushort index, byte subindex, byte[] data) : base(port)
			{
				Index = index;
				Subindex = subindex;
				Data = data;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Index, Subindex, BitConverter.ToString(Data));
			}
		}

		public class ReadEvent : TimeEvent
		{
			public ushort Index { get; private set; }

			public byte Subindex { get; private set; }

			public byte[] Data { get; private set; }

			internal ReadEvent(IolinkPort port, ushort index, byte subindex, byte[] data) : base(port)
			{
				Index = index;
				Subindex = subindex;
				Data = data;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Index, Subindex, BitConverter.ToString(Data));
			}
		}

		public event Action<SendEvent> OnSend = a => { };
		public event Action<ReceiveEvent> OnReceive = a => { };
		public event Action<NotifyEvent> OnNotify = a => { };
		public event Action<WriteEvent> OnWrite = a => { };
		public event Action<ReadEvent> OnRead = a => { };

		protected IolinkPort(CommunicationPortInterfaceVendor vendor, string channel) : base(INTERFACE_TYPE, vendor, channel)
		{
		}

		private static readonly LocalizerText TEXT_SEND_FAILED = ("Failed to send cyclic data with the port {0}!", "Fehler beim Senden der zyklischen Daten mit der Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_RECEIVE_FAILED = ("Failed to receive cyclic data with the port {0}!", "Fehler beim Empfangen der zyklischen Daten mit der Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_WRITE_FAILED = ("Failed to write acyclic data with the port {0}!", "Fehler beim Schreiben der azyklischen Daten mit der Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_READ_FAILED = ("Failed to read acyclic data with the port {0}!", "Fehler beim Lesen der azyklischen Daten mit der Schnittstelle {0}!");

		/// <summary>
		/// Tries the TmgIolink format first and the Iq2Iolink format second; the first that parses
		/// wins.
		/// </summary>
		public static bool TryParse(string s, out IolinkPort result)
		{
			result = null;
			if (TmgIolink.TryParse(s, out TmgIolink tmg))
			{
				result = tmg;
			}
			else
			if (Iq2Iolink.TryParse(s, out Iq2Iolink iq2))
			{
				result = iq2;
			}
			return result != null;
		}

		/// <summary>
		/// Nothing to flush for IO-Link ports, so the base flush does nothing here.
		/// </summary>
		protected override void FlushPort()
		{
		}

		public void Send(byte[] data)
		{
			try
			{
				// The lock on logger makes all driver calls on one port object run one at a time,
				// which also guards buffers that subclasses share between calls; events are raised
				// outside the lock.
				lock (logger)
				{
					SendData(data);
				}
			}
			catch (Exception e)
			{
				throw new CommunicationPortError(TEXT_SEND_FAILED, this, e);
			}
			OnSend(new SendEvent(this, data));
		}

		/// <summary>
		/// Raises the notify event before the data event when a single poll yields both, and
		/// returns true only when new data came back.
		/// </summary>
		public bool Receive(out byte[] data)
		{
			IolinkPortEventInfo info;
			try
			{
				lock (logger)
				{
					ReceiveData(out data, out info);
				}
			}
			catch (Exception e)
			{
				throw new CommunicationPortError(TEXT_RECEIVE_FAILED, this, e);
			}
			if (info != null)
			{
				OnNotify(new NotifyEvent(this, info));
			}
			if (data != null)
			{
				OnReceive(new ReceiveEvent(this, data));
			}
			return data != null;
		}

		public void Write(ushort index, byte subindex, byte[] data)
		{
			try
			{
				lock (logger)
				{
					WriteData(index, subindex, data);
				}
			}
			catch (Exception e)
			{
				throw new CommunicationPortError(TEXT_WRITE_FAILED, this, e);
			}
			OnWrite(new WriteEvent(this, index, subindex, data));
		}

		/// <summary>
		/// OnRead is raised only after the driver call succeeded, with the same array that is
		/// returned.
		/// </summary>
		public byte[] Read(ushort index, byte subindex)
		{
			byte[] data;
			try
			{
				lock (logger)
				{
					data = ReadData(index, subindex);
				}
			}
			catch (Exception e)
			{
				throw new CommunicationPortError(TEXT_READ_FAILED, this, e);
			}
			OnRead(new ReadEvent(this, index, subindex, data));
			return data;
		}

		public override void Subscribe(IListener listener)
		{
			base.Subscribe(listener);
			OnSend += listener.OnEvent;
			OnReceive += listener.OnEvent;
			OnNotify += listener.OnEvent;
			OnWrite += listener.OnEvent;
			OnRead += listener.OnEvent;
		}

		public override void Unsubscribe(IListener listener)
		{
			base.Unsubscribe(listener);
			OnSend -= listener.OnEvent;
			OnReceive -= listener.OnEvent;
			OnNotify -= listener.OnEvent;
			OnWrite -= listener.OnEvent;
			OnRead -= listener.OnEvent;
		}

		protected abstract void SendData(byte[] data);

		protected abstract void ReceiveData(out byte[] data, out IolinkPortEventInfo info);

		protected abstract void WriteData(ushort index, byte subindex, byte[] data);

		protected abstract byte[] ReadData(ushort index, byte subindex);
	}

	public class IolinkPortEventInfo
	{
		public ushort Code { get; private set; }

		public IolinkPortEventInstance Instance { get; private set; }

		public IolinkPortEventSource Source { get; private set; }

		public IolinkPortEventType Type { get; private set; }

		public IolinkPortEventMode Mode { get; private set; }

		public IolinkPortEventInfo(ushort code,
			IolinkPortEventInstance instance, IolinkPortEventSource source, IolinkPortEventType type, IolinkPortEventMode mode)
		{
			Code = code;
			Instance = instance;
			Source = source;
			Type = type;
			Mode = mode;
		}

		public override string ToString()
		{
			// The code is printed as four hex digits, so code 0x1A2 appears as "01A2".
			return Strings.WordSequence(Code.ToString("X4"), Instance, Source, Type, Mode);
		}
	}

	public class Iq2Iolink : IolinkPort
	{
		public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.IQ2;
		private byte port;
		/// <summary>
		/// Shared by ReceiveData and ReadData; the base class lock keeps them from using it at the
		/// same time.
		/// </summary>
		private readonly byte[] buffer = new byte[255];
		private readonly byte[] error = new byte[255];
		/// <summary>
		/// Last process data reported to the caller, used to report only changes.
		/// </summary>
		private byte[] input;

		public Iq2Iolink(string channel) : base(INTERFACE_VENDOR, channel)
		{
		}

		/// <summary>
		/// Accepts exactly three words: the IO-Link interface type, the vendor name, then the
		/// channel, which becomes the port's Channel.
		/// </summary>
		public static bool TryParse(string s, out Iq2Iolink result)
		{
			result = null;
			var words = Strings.GetWords(s);
			if (words.Length == 3)
			{
				if (words[0] == INTERFACE_TYPE.ToString())
				{
					if (words[1] == INTERFACE_VENDOR.ToString())
					{
						result = new Iq2Iolink(words[2]);
					}
				}
			}
			return result != null;
		}

		protected override void OpenPort()
		{
			// Skips the first three characters of the channel and parses the rest as the port
			// number, for example "COM7" gives 7; text that is not a number from 0 to 255 throws.
			port = byte.Parse(Channel.Substring(3));
			// Connects, switches the master to operate mode, then marks the process data as valid,
			// in that order; each Assert checks the return code together with the error text
			// buffer.
			Iqcomm.Assert(Iqcomm.mst_Connect(port, port, error), error);
			Iqcomm.Assert(Iqcomm.mst_SetOperatingMode(port, IqcommMasterOperatingMode.Operate, IqcommMasterOperatingState.Operate, out IqcommMasterOperatingState state, error), error);
			Iqcomm.Assert(Iqcomm.mst_SetPDValidity(port, true, error), error);
		}

		protected override void ClosePort()
		{
			Iqcomm.Assert(Iqcomm.mst_Disconnect(port, error), error);
		}

		protected override void SendData(byte[] data)
		{
			Iqcomm.Assert(Iqcomm.mst_SetPDValue(port, data, (ushort)data.Length, error), error);
		}

		protected override void ReceiveData(out byte[] data, out IolinkPortEventInfo info)
		{
			data = null;
			info = null;
			short length;
			// The return value is both checked by Assert and kept as the number of process data
			// bytes copied into buffer.
			Iqcomm.Assert(length = Iqcomm.mst_GetStatus(port, out IqcommMasterStatus status, buffer, (ushort)buffer.Length, error), error);
			if (!status.ProcessDataInputInvalid && (length > 0))
			{
				// Process data is reported only when it differs from the last reported copy, so a
				// steady input returns null and makes Receive return false.
				if (input == null || !Bytes.Identical(input, buffer, length))
				{
					data = input = Bytes.Extract(buffer, length);
				}
			}
			// At most one device event is read per poll, and only when the status says one is
			// waiting and the read call returns 0.
			if (status.EventAvailable && Iqcomm.mst_ReadEvent(port, out IqcommEventQualifier qualifier, out ushort code, error) == 0)
			{
				info = new IolinkPortEventInfo(code,
					(IolinkPortEventInstance)qualifier.Instance, (IolinkPortEventSource)qualifier.Source,
					(IolinkPortEventType)qualifier.Type, (IolinkPortEventMode)qualifier.Mode);
			}
		}

		protected override void WriteData(ushort index, byte subindex, byte[] data)
		{
			// The extra code returned by the write is handed to Assert along with the return
			// value.
			Iqcomm.Assert(Iqcomm.mst_WriteOD(port, index, subindex, data, (ushort)data.Length, out ushort code, error), error, code);
		}

		protected override byte[] ReadData(ushort index, byte subindex)
		{
			short length;
			Iqcomm.Assert(length = Iqcomm.mst_ReadOD(port, index, subindex, buffer, (ushort)buffer.Length, out ushort code, error), error, code);
			return Bytes.Extract(buffer, length);
		}

		/// <summary>
		/// Result starts as an empty array, so if the scan has not assigned it by the time the 3000
		/// ms wait ends, an empty list is returned.
		/// </summary>
		public static string[] Find()
		{
			var thread = new Iq2IolinkScan();
			thread.Launch();
			thread.Terminate(3000);
			return thread.Result;
		}
	}

	public class Iq2IolinkScan : TaskThread
	{
		public string[] Result = Array.Empty<string>();

		protected override void ExecuteTask()
		{
			Result = GetAvailable();
		}

		public static string[] GetAvailable()
		{
			var result = new List<string>();
			// The Windows Management Instrumentation query runs only when the native driver lists
			// at least one device.
			if ((Ftd2xx.FT_CreateDeviceInfoList(out uint number) == Ftd2xxReturnCode.OK) && (number > 0))
			{
				using (var searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Manufacturer LIKE 'FTDI' AND Caption LIKE 'USB Serial Port (COM%)' AND DeviceID LIKE '%PID_6015%'"))
				{
					foreach (System.Management.ManagementObject o in searcher.Get())
					{
						// Matches each COM name in parentheses, so "(COM1)" does not match a
						// caption that contains "(COM10)"; a caption "USB Serial Port (COM5)" adds
						// "COM5".
						Array.ForEach(Array.FindAll(System.IO.Ports.SerialPort.GetPortNames(), i => o["Caption"].ToString().Contains("(" + i + ")")), i => result.Add(i));
					}
				}
			}
			return result.ToArray();
		}
	}

	public class IxxatCan : CanPort
	{
		public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.IXXAT;
		private const string ID_PREFIX = "Id";
		public long Id { get; private set; }
		private IntPtr device;
		private IntPtr controller;
		private IntPtr channel;

		/// <summary>
		/// The channel name is the prefix followed by the device id, for example id 42 gives
		/// "Id42".
		/// </summary>
		public IxxatCan(long id, CanPortBaudRate rate) : base(INTERFACE_VENDOR, ID_PREFIX + id, rate)
		{
			Id = id;
		}

		public static bool TryParse(string s, out IxxatCan result)
		{
			result = null;
			var words = Strings.GetWords(s);
			if (words.Length == 4)
			{
				if (words[0] == INTERFACE_TYPE.ToString())
				{
					if (words[1] == INTERFACE_VENDOR.ToString() && words[2].StartsWith(ID_PREFIX) && long.TryParse(words[2].Substring(ID_PREFIX.Length), out long id) && words[3].StartsWith(BAUD_PREFIX) && Enum.TryParse(words[3].Substring(BAUD_PREFIX.Length), out CanPortBaudRate rate))
					{
						result = new IxxatCan(id, rate);
					}
				}
			}
			return result != null;
		}

		protected override void OpenCan()
		{
			// Copies Id into a local so that the ref argument of vciDeviceOpen cannot change the
			// property.
			var id = Id;
			device = controller = channel = IntPtr.Zero;
			try
			{
				Vcinpl.Assert(Vcinpl.vciDeviceOpen(ref id, out device));
				Vcinpl.Assert(Vcinpl.canControlOpen(device, 0, out controller));
				// Each supported rate uses its own pair of timing values; any other rate throws
				// NotSupportedException before the channel is opened.
				switch (Rate)
				{
				case CanPortBaudRate.KBaud50:
					Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 0x09, 0x1C));
					break;
				case CanPortBaudRate.KBaud100:
					Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 0x04, 0x1C));
					break;
				case CanPortBaudRate.KBaud125:
					Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 0x03, 0x1C));
					break;
				case CanPortBaudRate.KBaud250:
					Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 0x01, 0x1C));
					break;
				case CanPortBaudRate.KBaud500:
					Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 0x00, 0x1C));
					break;
				case CanPortBaudRate.KBaud1000:
					Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 0x00, 0x14));
					break;
				default:
					throw new NotSupportedException();
				}
				// The filter is set before the controller starts; the channel is then opened,
				// initialized and activated, and the controller is started last.
				// The acceptance filter lets nothing pass: AcceptRange adds the identifiers wanted.
				Vcinpl.Assert(Vcinpl.canControlSetAccFilter(controller, false, 0x80000000u, 0xFFFFFFFFu));
				Vcinpl.Assert(Vcinpl.canChannelOpen(device, 0, false, out channel));
				Vcinpl.Assert(Vcinpl.canChannelInitialize(channel, 1000, 1, 1, 1));
				Vcinpl.Assert(Vcinpl.canChannelActivate(channel, true));
				Vcinpl.Assert(Vcinpl.canControlStart(controller, true));
			}
			catch
			{
				// A failed step closes the handles already opened, newest first.
				if (channel != IntPtr.Zero)
				{
					Vcinpl.canChannelClose(channel);
				}
				if (controller != IntPtr.Zero)
				{
					Vcinpl.canControlClose(controller);
				}
				if (device != IntPtr.Zero)
				{
					Vcinpl.vciDeviceClose(device);
				}
				throw;
			}
		}

		/// <summary>
		/// Undoes the open steps in reverse order: stops the controller, deactivates and closes the
		/// channel, then closes the controller and the device.
		/// </summary>
		protected override void ClosePort()
		{
			Vcinpl.Assert(Vcinpl.canControlStart(controller, false));
			Vcinpl.Assert(Vcinpl.canChannelActivate(channel, false));
			Vcinpl.Assert(Vcinpl.canChannelClose(channel));
			Vcinpl.Assert(Vcinpl.canControlClose(controller));
			Vcinpl.Assert(Vcinpl.vciDeviceClose(device));
		}

		/// <summary>
		/// Drains the receive queue by reading messages until the driver stops returning Ok; an
		/// empty queue is the normal end and any other code is passed to Assert.
		/// </summary>
		protected override void FlushPort()
		{
			VcinplReturnCode code;
			do
			{
				code = Vcinpl.canChannelPeekMessage(channel, out VcinplCanMessage message);
			}
			while (code == VcinplReturnCode.Ok);
			if (code != VcinplReturnCode.ReceiveQueueEmpty)
			{
				Vcinpl.Assert(code);
			}
		}

		protected override void SendFrame(CanFrame frame)
		{
			// The low bits of Flags carry the frame's data length code.
			var message = new VcinplCanMessage
			{
				Identifier = frame.Identifier,
				Type = VcinplMessageType.DataFrame,
				Flags = (byte)frame.Dlc
			};
			// A frame with no data bytes gets an extra flag bit and leaves the message data unset.
			if (frame.Data.Length == 0)
			{
				message.Flags |= 64;
			}
			else
			{
				message.Frame = frame.Value;
			}
			Vcinpl.Assert(Vcinpl.canChannelSendMessage(channel, 1000u, ref message));
		}

		/// <summary>
		/// Reads at most one message; frame stays null for status messages and for an empty queue,
		/// which is not an error.
		/// </summary>
		protected override void ReceiveFrame(out CanFrame frame, ref CanPortBusState state)
		{
			frame = null;
			VcinplReturnCode code = Vcinpl.canChannelPeekMessage(channel, out VcinplCanMessage message);
			if (code == VcinplReturnCode.Ok)
			{
				if (message.Type == VcinplMessageType.DataFrame)
				{
					// The data length code is the low four bits of Flags, while the byte count is
					// capped at 8, so a code of 12 gives 8 bytes and keeps dlc 12.
					frame = new CanFrame(message.Identifier, Math.Min(message.Flags & 15, 8), message.Flags & 15, message.Frame);
				}
				else
				if (message.Type == VcinplMessageType.StatusFrame)
				{
					// The checks run in order: a zero low byte means Active, else bit 0x04 means
					// Passive, else bit 0x08 means Off; any other status leaves state as the
					// caller passed it.
					if ((message.Frame & 0xFFUL) == 0UL)
					{
						state = CanPortBusState.Active;
					}
					else
					if ((message.Frame & 0x04UL) > 0UL)
					{
						state = CanPortBusState.Passive;
					}
					else
					if ((message.Frame & 0x08UL) > 0UL)
					{
						state = CanPortBusState.Off;
					}
				}
			}
			else
			if (code != VcinplReturnCode.ReceiveQueueEmpty)
			{
				Vcinpl.Assert(code);
			}
		}

		/// <summary>
		/// The mask gathers every bit that differs between first and any id up to last. For
		/// example, 0x100..0x103 gives mask 3, so ids 0x100 through 0x103 pass. An unaligned range
		/// can admit ids outside it.
		/// </summary>
		protected override void AcceptRange(uint first, uint last)
		{
			uint mask = 0;
			for (var i = first + 1; i <= last; ++i)
			{
				mask |= first ^ i;
			}
			// The controller is stopped around the filter change and then restarted. Id and mask
			// are shifted by one bit; the |1 makes the lowest bit of the filter always compared.
			Vcinpl.Assert(Vcinpl.canControlStart(controller, false));
			Vcinpl.Assert(Vcinpl.canControlAddFilterIds(controller, false, first << 1, ~(mask << 1) | 1));
			Vcinpl.Assert(Vcinpl.canControlStart(controller, true));
		}

		/// <summary>
		/// Runs the scan on a worker thread and waits up to 3000 ms for it to end before returning
		/// its result.
		/// </summary>
		public static long[] Find()
		{
			var thread = new IxxatCanScan();
			thread.Launch();
			thread.Terminate(3000);
			return thread.Result;
		}
	}
}
