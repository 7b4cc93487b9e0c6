/*
 * Drives a USB data-acquisition box through native handles from the Biodaq wrapper. Initialize
 * opens the device, optionally with a reset, gets the digital module handle, which must be
 * present, and the analog input and output handles, which may be absent, and sets the same channel
 * type on every analog channel. The digital and analog methods use these handles and return native
 * error codes through Biodaq.Assert. Initialize must succeed before any read or write, because the
 * handles are set only there. Every operation raises a timestamped event on success; any failure
 * is rethrown as AdvantechSocketError with the device index.
 */
using Selvinex.Common;
using Selvinex.Wrapping;
using System;

namespace Selvinex.IO
{
	/// <summary>
	/// Communication interface between PC and Advantech I/O box.
	/// </summary>
	public class AdvantechSocket
	{
		#region Constructors

		/// <summary>
		/// Create a new Advantech socket.
		/// </summary>
		/// <param name="index">Advantech device index.</param>
		public AdvantechSocket(byte index)
		{
			logger = new DebugLogger(this);
			Index = index;
		}

		#endregion

		#region Types

		/// <summary>
		/// Event thrown after the socket was initialized.
		/// </summary>
		public class InitializeEvent : TimeEvent
		{
			internal InitializeEvent(AdvantechSocket socket) : base(socket) { }
		}

		/// <summary>
		/// Event thrown after the socket was deinitialized.
		/// </summary>
		public class DeinitializeEvent : TimeEvent
		{
			internal DeinitializeEvent(AdvantechSocket socket) : base(socket) { }
		}

		/// <summary>
		/// Event thrown after a digital command has been send.
		/// </summary>
		public class SetDigitalEvent : TimeEvent
		{
			/// <summary>
			/// Given packet.
			/// </summary>
			public byte[] Data { get; private set; }

			internal SetDigitalEvent(
				AdvantechSocket socket, 
				byte[] data)
				: base(socket)
			{
				Data = data;
			}

			/// <summary>
			/// Get a string describing the event.
			/// </summary>
			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
			}
		}

		/// <summary>
		/// Event thrown after a digital request has been send.
		/// </summary>
		public class GetDigitalEvent : TimeEvent
		{
			/// <summary>
			/// Given packet.
			/// </summary>
			public byte[] Data { get; private set; }

			internal GetDigitalEvent(
				AdvantechSocket socket,
				byte[] data)
				: base(socket)
			{
				Data = data;
			}

			/// <summary>
			/// Get a string describing the event.
			/// </summary>
			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
			}
		}

		/// <summary>
		/// Event thrown after an analog value has been set.
		/// </summary>
		public class SetAnalogEvent : TimeEvent
		{
			/// <summary>
			/// Given output index.
			/// </summary>
			public uint Index { get; private set; }

			/// <summary>
			/// Given value.
			/// </summary>
			public double Value { get; private set; }

			internal SetAnalogEvent(
				AdvantechSocket socket, 
				uint index,
				double value)
				: base(socket)
			{
				Index = index;
				Value = value;
			}

			/// <summary>
			/// Get a string describing the event.
			/// </summary>
			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Index, Value);
			}
		}

		/// <summary>
		/// Event thrown after an analog value was obtained.
		/// </summary>
		public class GetAnalogEvent : TimeEvent
		{
			/// <summary>
			/// Given input index.
			/// </summary>
			public uint Index { get; private set; }

			/// <summary>
			/// Given value.
			/// </summary>
			public double Value { get; private set; }

			internal GetAnalogEvent(
				AdvantechSocket socket, 
				uint index,
				double value)
				: base(socket)
			{
				Index = index;
				Value = value;
			}

			/// <summary>
			/// Get a string describing the event.
			/// </summary>
			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Index, Value);
			}
		}

		#endregion

		#region Fields
		
		internal DebugLogger logger;
		/// <summary>
		/// Native handles, all set by Initialize: device comes from opening the box, dio, ai and ao
		/// are its module handles, and ai or ao stays IntPtr.Zero when the box has no such module.
		/// </summary>
		private IntPtr device;
		private IntPtr dio;
		private IntPtr ai;
		private IntPtr ao;

		/// <summary>
		/// Each text holds an English and a German form; AdvantechSocketError fills {0} with the
		/// device index.
		/// </summary>
		private static readonly LocalizerText TEXT_INITIALIZE_FAILED =
			("Failed to initialize the I/O box {0}!",
			"Fehler beim Initialisieren der I/O-Box {0}!");
		private static readonly LocalizerText TEXT_DEINITIALIZE_FAILED =
			("Failed to deinitialize the I/O box {0}!",
			"Fehler beim Deinitialisieren der I/O-Box {0}!");
		private static readonly LocalizerText TEXT_SET_DIGITAL_FAILED =
			("Failed to set digital output with the I/O box {0}!",
			"Fehler beim Setzen des digitalen Ausgangs bei der I/O-Box {0}!");
		private static readonly LocalizerText TEXT_GET_DIGITAL_FAILED =
			("Failed to get digital input with the I/O box {0}!",
			"Fehler beim Lesen des digitalen Eingangs bei der I/O-Box {0}!");
		private static readonly LocalizerText TEXT_SET_ANALOG_FAILED =
			("Failed to set analog output with the I/O box {0}!",
			"Fehler beim Setzen des analogen Ausgangs bei der I/O-Box {0}!");
		private static readonly LocalizerText TEXT_GET_ANALOG_FAILED =
			("Failed to get analog input with the I/O box {0}!",
			"Fehler beim Lesen des analogen Eingangs bei der I/O-Box {0}!");
		
		#endregion

		#region Events

		/// <summary>
		/// Event raised after initialization.
		/// </summary>
		public event Action<InitializeEvent> OnInitialize = (InitializeEvent a) => { };

		/// <summary>
		/// Event raised after deinitialization.
		/// </summary>
		public event Action<DeinitializeEvent> OnDeinitialize = (DeinitializeEvent a) => { };

		/// <summary>
		/// Event raised after sending a digital command.
		/// </summary>
		public event Action<SetDigitalEvent> OnSetDigital = (SetDigitalEvent a) => { };

		/// <summary>
		/// Event raised after sending a digital request.
		/// </summary>
		public event Action<GetDigitalEvent> OnGetDigital = (GetDigitalEvent a) => { };

		/// <summary>
		/// Event raised after setting an analog value.
		/// </summary>
		public event Action<SetAnalogEvent> OnSetAnalog = (SetAnalogEvent a) => { };

		/// <summary>
		/// Event raised after receiving an analog value.
		/// </summary>
		public event Action<GetAnalogEvent> OnGetAnalog = (GetAnalogEvent a) => { };

		#endregion

		#region Properties

		/// <summary>
		/// Device index.
		/// </summary>
		public byte Index { get; private set; }

		/// <summary>
		/// Socket state.
		/// </summary>
		public bool Active { get; private set; }

		#endregion

		#region Methods
		
		/// <summary>
		/// Initialize this socket.
		/// </summary>
		public void Initialize(bool reset)
		{
			var opened = false;
			try
			{
				// With reset, the device is opened in the write-with-reset mode and then reset
				// through AdxDeviceReset; without reset, it is opened in plain write mode and the
				// outputs are not reset.
				if (reset)
				{
					// open the device with the reset flag
					Biodaq.Assert(Biodaq.AdxDeviceOpen(
						Index,
						BiodaqAccessMode.WriteWithReset,
						out device));
					opened = true;
					
					// reset all channels
					Biodaq.Assert(Biodaq.AdxDeviceReset(device, 1));
				}
				else
				{
					// open the device without the reset flag
					Biodaq.Assert(Biodaq.AdxDeviceOpen(
						Index,
						BiodaqAccessMode.Write,
						out device));
					opened = true;
				}

				// get the digital port
				Biodaq.Assert(Biodaq.AdxDeviceGetModuleHandle(
						device,
						BiodaqModuleType.Dio,
						0,
						out dio));

				// get the analog input port
				{
					// The error code is checked here instead of passed straight to Assert, because
					// an unsupported analog input module is allowed and must not fail Initialize.
					var error = Biodaq.AdxDeviceGetModuleHandle(
						device,
						BiodaqModuleType.Ai,
						0,
						out ai);

					// A zero handle tells GetAnalog later that no analog input exists, so it
					// throws NotSupportedException.
					if (error == BiodaqReturnCode.ErrorFunctionNotSupported)
						ai = IntPtr.Zero;
					else
					{
						Biodaq.Assert(error);

						// configure all channels of the analog input port
						int channelMax;
						Biodaq.Assert(Biodaq.GetProperty(
							ai,
							BiodaqDeviceProperty.FeatureChannelNumberMax, 
							out channelMax));
						// FeatureChannelNumberMax is the highest channel index, so the array needs
						// one more entry; a value of 7 gives 8 entries, each set to 1.
						var channelTypes = new int[channelMax + 1];
						for (var i = 0; i < channelTypes.Length; i++)
							channelTypes[i] = 1;
						Biodaq.Assert(Biodaq.SetProperty(
							ai,
							BiodaqDeviceProperty.VrgTypeOfChannels,
							channelTypes.Length,
							channelTypes));
					}
				}

				// get the analog output port
				{
					var error = Biodaq.AdxDeviceGetModuleHandle(
						device,
						BiodaqModuleType.Ao,
						0,
						out ao);

					// Same handling as for the analog input: an unsupported output module leaves
					// ao at zero, and SetAnalog then refuses to write.
					if (error == BiodaqReturnCode.ErrorFunctionNotSupported)
						ao = IntPtr.Zero;
					else
					{
						Biodaq.Assert(error);

						// configure all channels of the analog output port
						int channelMax;
						Biodaq.Assert(Biodaq.GetProperty(
							ao,
							BiodaqDeviceProperty.FeatureChannelNumberMax,
							out channelMax));
						// Again the highest channel index plus one, so every analog output channel
						// gets the type value 1.
						var channelTypes = new int[channelMax + 1];
						for (var i = 0; i < channelTypes.Length; i++)
							channelTypes[i] = 1;
						Biodaq.Assert(Biodaq.SetProperty(
							ao,
							BiodaqDeviceProperty.VrgTypeOfChannels,
							channelTypes.Length,
							channelTypes));
					}
				}
			}
			catch (Exception x)
			{
				if (opened)
					Biodaq.AdxDeviceClose(device);
				throw new AdvantechSocketError(TEXT_INITIALIZE_FAILED, this, x);
			}

			// Set only after the device and all modules were opened and configured; a failure
			// anywhere leaves Active unchanged.
			Active = true;

			OnInitialize(new InitializeEvent(this));
		}

		/// <summary>
		/// Deinitialize this socket.
		/// </summary>
		public void Deinitialize()
		{
			// Closing the device releases its modules as well; Active becomes false only if the
			// close succeeds.
			try
			{
				// close all ports and the device
				Biodaq.Assert(Biodaq.AdxDeviceClose(device));
			}
			catch (Exception x)
			{
				throw new AdvantechSocketError(TEXT_DEINITIALIZE_FAILED, this, x);
			}

			Active = false;

			OnDeinitialize(new DeinitializeEvent(this));
		}

		/// <summary>
		/// Write a complete series of bytes.
		/// </summary>
		public void SetDigital(byte[] data)
		{
			// write all ports of the output
			try { Biodaq.Assert(Biodaq.AdxDoWritePorts(dio, 0, (uint)data.Length, data)); }
			catch (Exception x) { throw new AdvantechSocketError(TEXT_SET_DIGITAL_FAILED, this, x); }

			OnSetDigital(new SetDigitalEvent(this, data));
		}

		/// <summary>
		/// Write a single byte.
		/// </summary>
		public void SetDigital(byte data)
		{
			// Sends one byte to port 0 through the array overload, so it raises the same
			// SetDigitalEvent.
			SetDigital(new byte[] { data });
		}

		/// <summary>
		/// Read a complete series of bytes.
		/// </summary>
		/// <param name="length">Given number of bytes.</param>
		public byte[] GetDigital(byte length)
		{
			// The length is a byte, so at most 255 ports are read, starting at port 0; a length of
			// 0 gives an empty array.
			var data = new byte[length];

			// read all ports of the input
			try { Biodaq.Assert(Biodaq.AdxDiReadPorts(dio, 0, length, data)); }
			catch (Exception x) { throw new AdvantechSocketError(TEXT_GET_DIGITAL_FAILED, this, x); }

			OnGetDigital(new GetDigitalEvent(this, data));

			return data;
		}

		/// <summary>
		/// Set current analog value.
		/// </summary>
		public void SetAnalog(uint index, double value)
		{
			try
			{
				// The channel index is passed on unchecked; without an output module the
				// NotSupportedException is wrapped like any native error.
				if (ao != IntPtr.Zero)
					Biodaq.Assert(Biodaq.WriteAnalogPort(ao, index, value));
				else 
					throw new NotSupportedException();
			}
			catch (Exception x) 
			{ 
				throw new AdvantechSocketError(TEXT_SET_ANALOG_FAILED, this, x); 
			}

			OnSetAnalog(new SetAnalogEvent(this, index, value));
		}

		/// <summary>
		/// Get current analog value.
		/// </summary>
		public double GetAnalog(uint index)
		{
			double value;

			try
			{
				// Without an input module the NotSupportedException is wrapped like any native
				// error, so callers only ever see AdvantechSocketError.
				if (ai != IntPtr.Zero)
					Biodaq.Assert(Biodaq.ReadAnalogPort(ai, index, out value));
				else 
					throw new NotSupportedException();
			}
			catch (Exception x) 
			{ 
				throw new AdvantechSocketError(TEXT_GET_ANALOG_FAILED, this, x);
			}

			OnGetAnalog(new GetAnalogEvent(this, index, value));

			return value;
		}

		/// <summary>
		/// Subscribe to all events of this instance.
		/// </summary>
		public virtual void Subscribe(IListener listener)
		{
			// Virtual so a derived socket can also add its own events; subscribing twice makes the
			// listener get every event twice.
			OnInitialize += listener.OnEvent;
			OnDeinitialize += listener.OnEvent;
			OnSetDigital += listener.OnEvent;
			OnGetDigital += listener.OnEvent;
			OnSetAnalog += listener.OnEvent;
			OnGetAnalog += listener.OnEvent;
		}

		/// <summary>
		/// Unsubscribe from all previous event subscriptions.
		/// </summary>
		public virtual void Unsubscribe(IListener listener)
		{
			OnInitialize -= listener.OnEvent;
			OnDeinitialize -= listener.OnEvent;
			OnSetDigital -= listener.OnEvent;
			OnGetDigital -= listener.OnEvent;
			OnSetAnalog -= listener.OnEvent;
			OnGetAnalog -= listener.OnEvent;
		}

		#endregion
		}
	}
