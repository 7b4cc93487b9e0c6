/*
 * Connects to a cyclic fieldbus port and exchanges data with the drive units on it. Initialize
 * opens the port if needed and keeps, as Members, only those slaves whose output and input lengths
 * and vendor code match a fixed profile. SetCyclic and GetCyclic move process data through
 * Port.Send and Port.Receive. SetAcyclic and GetAcyclic move parameter data through Port.Write and
 * Port.Read at an index derived from the parameter code. Search checks which of the stored members
 * still answer. All port access is serialized on one lock, and each call raises its event only
 * after it succeeds; any failure is rethrown as SdpSocketError.
 */
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;
using System;
using System.Collections.Generic;

namespace Selvinex.SDP
{
	/// <summary>
	/// Communication interface between PC and Superior Device Protocol network.
	/// </summary>
	public class SdpSocket
	{
		#region Constructors

		/// <summary>
		/// Create a new SDP socket.
		/// </summary>
		/// <param name="port">Logical Field Bus port.</param>
		public SdpSocket(CyclicPort port)
		{
			logger = new DebugLogger(this);
			Port = port;
			// Starts as an empty array, so Search and any caller that walks Members see no members
			// until Initialize has run.
			Members = new SdpMember[0];
		}

		#endregion

		#region Types

		/// <summary>
		/// Event thrown after the socket was initialized.
		/// </summary>
		public class InitializeEvent : TimeEvent
		{
			internal InitializeEvent(SdpSocket socket) : base(socket) { }
		}

		/// <summary>
		/// Event thrown after the socket was deinitialized.
		/// </summary>
		public class DeinitializeEvent : TimeEvent
		{
			internal DeinitializeEvent(SdpSocket socket) : base(socket) { }
		}

		/// <summary>
		/// Event thrown after cyclic data has been send.
		/// </summary>
		public class SetCyclicEvent : TimeEvent
		{
			/// <summary>
			/// Given member.
			/// </summary>
			public SdpMember Member { get; private set; }

			/// <summary>
			/// Given output.
			/// </summary>
			public CyclicOutput Output { get; private set; }

			/// <summary>
			/// Keeps the member and the output that were sent; ToString appends both after the base
			/// event text.
			/// </summary>
			internal SetCyclicEvent(SdpSocket socket, SdpMember member, CyclicOutput output)
				: base(socket)
			{
				Member = member;
				Output = output;
			}

			/// <summary>
			/// Get a string describing the event.
			/// </summary>
			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Member, Output);
			}
		}

		/// <summary>
		/// Event thrown after cyclic data has been received.
		/// </summary>
		public class GetCyclicEvent : TimeEvent
		{
			/// <summary>
			/// Given member.
			/// </summary>
			public SdpMember Member { get; private set; }

			/// <summary>
			/// Given input.
			/// </summary>
			public CyclicInput Input { get; private set; }

			/// <summary>
			/// Built only when a frame was really received, so Input is never null here.
			/// </summary>
			internal GetCyclicEvent(SdpSocket socket, SdpMember member, CyclicInput input)
				: base(socket)
			{
				Member = member;
				Input = input;
			}

			/// <summary>
			/// Get a string describing the event.
			/// </summary>
			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Member, Input);
			}
		}

		/// <summary>
		/// Event thrown after acyclic data has been written.
		/// </summary>
		public class SetAcyclicEvent : TimeEvent
		{
			/// <summary>
			/// Given member.
			/// </summary>
			public SdpMember Member { get; private set; }

			/// <summary>
			/// Given code.
			/// </summary>
			public SmpAdiParamCode Code { get; private set; }

			/// <summary>
			/// Given output.
			/// </summary>
			public AcyclicOutput Output { get; private set; }

			/// <summary>
			/// Keeps the parameter code next to the written output so a listener can tell which
			/// parameter changed.
			/// </summary>
			internal SetAcyclicEvent(
				SdpSocket socket, 
				SdpMember member,
				SmpAdiParamCode code, 
				AcyclicOutput output)
				: base(socket)
			{
				Member = member;
				Code = code;
				Output = output;
			}

			/// <summary>
			/// Get a string describing the event.
			/// </summary>
			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Member, Code, Output);
			}
		}

		/// <summary>
		/// Event thrown after acyclic data has been read.
		/// </summary>
		public class GetAcyclicEvent : TimeEvent
		{
			/// <summary>
			/// Given member.
			/// </summary>
			public SdpMember Member { get; private set; }

			/// <summary>
			/// Given code.
			/// </summary>
			public SmpAdiParamCode Code { get; private set; }

			/// <summary>
			/// Given input.
			/// </summary>
			public AcyclicInput Input { get; private set; }

			/// <summary>
			/// Keeps the parameter code next to the parsed input so a listener can tell which
			/// parameter was read.
			/// </summary>
			internal GetAcyclicEvent(
				SdpSocket socket, 
				SdpMember member, 
				SmpAdiParamCode code, 
				AcyclicInput input)
				: base(socket)
			{
				Member = member;
				Code = code;
				Input = input;
			}

			/// <summary>
			/// Get a string describing the event.
			/// </summary>
			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Member, Code, Input);
			}
		}

		/// <summary>
		/// Event thrown after a network search was performed.
		/// </summary>
		public class SearchEvent : TimeEvent
		{
			/// <summary>
			/// Found members.
			/// </summary>
			public SdpMember[] Members { get; private set; }

			internal SearchEvent(SdpSocket socket, SdpMember[] members)
				: base(socket)
			{
				Members = members;
			}

			/// <summary>
			/// Get a string describing the event.
			/// </summary>
			public override string ToString()
			{
				// Members are joined with single spaces; an empty search adds an empty word after
				// the base text.
				return Strings.WordSequence(base.ToString(), string.Join<SdpMember>(" ", Members));
			}
		}

		#endregion

		#region Fields
		
		/// <summary>
		/// Doubles as the lock object for every port access in this class, so sends, receives,
		/// reads and writes from different threads never overlap on the port.
		/// </summary>
		internal DebugLogger logger;

		/// <summary>
		/// Each text holds an English and a German form; SdpSocketError fills {0} with the port
		/// type.
		/// </summary>
		private static readonly LocalizerText TEXT_INITIALIZE_FAILED =
			("Failed to initialize the SDP interface {0}!", 
			"Fehler beim Initialisieren der SDP-Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_DEINITIALIZE_FAILED =
			("Failed to deinitialize the SDP interface {0}!", 
			"Fehler beim Deinitialisieren der SDP-Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_SET_CYCLIC_FAILED =
			("Failed to set cyclic data with the SDP interface {0}!",
			"Fehler beim Setzen von zyklischen Daten mit der SDP-Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_GET_CYCLIC_FAILED =
			("Failed to get cyclic data with the SDP interface {0}!",
			"Fehler beim Lesen von zyklischen Daten mit der SDP-Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_SET_ACYCLIC_FAILED =
			("Failed to set acyclic data with the SDP interface {0}!",
			"Fehler beim Setzen von azyklischen Daten mit der SDP-Schnittstelle {0}!");
		private static readonly LocalizerText TEXT_GET_ACYCLIC_FAILED =
			("Failed to get acyclic data with the SDP interface {0}!",
			"Fehler beim Lesen von azyklischen Daten mit der SDP-Schnittstelle {0}!");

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
		/// Event raised after sending cyclic data.
		/// </summary>
		public event Action<SetCyclicEvent> OnSetCyclic = (SetCyclicEvent a) => { };

		/// <summary>
		/// Event raised after receiving cyclic data.
		/// </summary>
		public event Action<GetCyclicEvent> OnGetCyclic = (GetCyclicEvent a) => { };

		/// <summary>
		/// Event raised after sending acyclic data.
		/// </summary>
		public event Action<SetAcyclicEvent> OnSetAcyclic = (SetAcyclicEvent a) => { };

		/// <summary>
		/// Event raised after receiving acyclic data.
		/// </summary>
		public event Action<GetAcyclicEvent> OnGetAcyclic = (GetAcyclicEvent a) => { };

		/// <summary>
		/// Event raised after a network search.
		/// </summary>
		public event Action<SearchEvent> OnSearch = (SearchEvent a) => { };
		
		#endregion

		#region Properties

		/// <summary>
		/// Logical Field Bus port.
		/// </summary>
		public CyclicPort Port { get; private set; }

		/// <summary>
		/// SDP members.
		/// </summary>
		public SdpMember[] Members { get; private set; }

		#endregion

		#region Methods
		
		/// <summary>
		/// Initialize this socket.
		/// </summary>
		public void Initialize()
		{
			try
			{
				lock (logger)
				{
					// The port is opened only if it is closed, so calling Initialize again rescans
					// the slaves on the port that is already open.
					if (!Port.Active)
						Port.Open();

					var found = new List<SdpMember>();

					// A slave counts as a member only if its output length is 24 bytes, its input
					// length is 18 bytes, and its vendor code is one of the two listed values; all
					// other slaves are ignored.
					foreach (var slave in Port.Slaves)
						if (slave.OutputLength == 24 &&
							slave.InputLength == 18 &&
							Array.Exists(
								new ushort[] { 0xEC0, 0x2C3 },
								(ushort i) => i == slave.Vendor))
							found.Add(new SdpMember(this, slave));

					// Members is replaced only after the whole scan succeeds, so an exception
					// leaves the previous member list in place.
					Members = found.ToArray();
				}
			}
			catch (Exception x)
			{
				throw new SdpSocketError(TEXT_INITIALIZE_FAILED, this, x);
			}

			// Raised outside the try block, so it fires only on success, and an exception thrown
			// by a handler reaches the caller without being wrapped in SdpSocketError.
			OnInitialize(new InitializeEvent(this));
		}

		/// <summary>
		/// Deinitialize this socket.
		/// </summary>
		public void Deinitialize()
		{
			try
			{
				// Closes the port only if it is open; Members is kept, so the same members can be
				// used again after the next Initialize.
				lock (logger)
					if (Port.Active)
						Port.Close();
			}
			catch (Exception x)
			{
				throw new SdpSocketError(TEXT_DEINITIALIZE_FAILED, this, x);
			}

			OnDeinitialize(new DeinitializeEvent(this));
		}

		/// <summary>
		/// Send cyclic data to a member's slave.
		/// </summary>
		public void SetCyclic(SdpMember member, CyclicOutput output)
		{
			try
			{
				// The output is turned into bytes by ToBytes and sent to the slave that belongs to
				// the member.
				lock (logger)
					Port.Send(member.Slave, output.ToBytes());
			}
			catch (Exception x)
			{
				throw new SdpSocketError(TEXT_SET_CYCLIC_FAILED, this, x);
			}

			OnSetCyclic(new SetCyclicEvent(this, member, output));
		}

		/// <summary>
		/// Receive cyclic data from a member's slave.
		/// </summary>
		public bool GetCyclic(SdpMember member, out CyclicInput input)
		{
			// Set to null first so that a false return always comes with a null input.
			input = null;

			try
			{
				lock (logger)
				{
					byte[] data;

					// Receive can report that no data is available; input then stays null, no
					// event is raised, and the method returns false.
					if (Port.Receive(member.Slave, out data))
						input = new CyclicInput(data);
				}
			}
			catch (Exception x)
			{
				throw new SdpSocketError(TEXT_GET_CYCLIC_FAILED, this, x);
			}

			if (input != null)
				OnGetCyclic(new GetCyclicEvent(this, member, input));

			return input != null;
		}

		/// <summary>
		/// Send acyclic data to a member's slave.
		/// </summary>
		public void SetAcyclic(
			SdpMember member,
			SmpAdiParamCode code,
			AcyclicOutput output)
		{
			try
			{
				// The parameter index is 0x100 plus the code's byte value; for a code whose byte
				// value is 0x05 this gives index 0x105.
				lock (logger)
					Port.Write(member.Slave, (ushort)(0x100 + (byte)code), output.ToBytes());
			}
			catch (Exception x)
			{
				throw new SdpSocketError(TEXT_SET_ACYCLIC_FAILED, this, x);
			}

			OnSetAcyclic(new SetAcyclicEvent(this, member, code, output));
		}

		/// <summary>
		/// Receive acyclic data from a member's slave.
		/// </summary>
		public AcyclicInput GetAcyclic(SdpMember member, SmpAdiParamCode code)
		{
			AcyclicInput input;

			try
			{
				byte[] data;

				// Only the port read is locked; building the AcyclicInput happens after the lock
				// is released but still inside the try, so a failed parse is also reported as
				// SdpSocketError.
				lock (logger)
					data = Port.Read(member.Slave, (ushort)(0x100 + (byte)code), 80);

				input = new AcyclicInput(data);
			}
			catch (Exception x)
			{
				throw new SdpSocketError(TEXT_GET_ACYCLIC_FAILED, this, x);
			}

			OnGetAcyclic(new GetAcyclicEvent(this, member, code, input));

			return input;
		}

		/// <summary>
		/// Search for active members.
		/// </summary>
		public SdpMember[] Search()
		{	
			// Search only checks the members found by the last Initialize; it does not rescan the
			// bus and does not change Members.
			var active = new List<SdpMember>();

			lock (logger)
				foreach (var member in Members)
					try
					{
						// Reads index 0x109 with length 16 and throws the result away; only
						// whether the read succeeds decides if the member counts as active.
						Port.Read(member.Slave, (ushort)(0x100 + 0x09), 16);
						active.Add(member);
					}
					catch (Exception) { }

			// Any exception during the probe drops the member silently. The event and the return
			// value each get their own array with the same content.
			OnSearch(new SearchEvent(this, active.ToArray()));

			return active.ToArray();
		}

		/// <summary>
		/// Subscribe to all events of this instance.
		/// </summary>
		public void Subscribe(IListener listener)
        {
			// Adds the listener's OnEvent to every event; subscribing twice makes the listener get
			// every event twice.
			OnInitialize += listener.OnEvent;
			OnDeinitialize += listener.OnEvent;
			OnSetCyclic += listener.OnEvent;
            OnGetCyclic += listener.OnEvent;
            OnSetAcyclic += listener.OnEvent;
            OnGetAcyclic += listener.OnEvent;
            OnSearch += listener.OnEvent;
        }

        /// <summary>
        /// Unsubscribe from all previous event subscriptions.
        /// </summary>
        public void Unsubscribe(IListener listener)
        {
			// Removes one subscription per event, so a listener that was added twice needs two
			// Unsubscribe calls.
			OnInitialize -= listener.OnEvent;
			OnDeinitialize -= listener.OnEvent;
			OnSetCyclic -= listener.OnEvent;
            OnGetCyclic -= listener.OnEvent;
            OnSetAcyclic -= listener.OnEvent;
            OnGetAcyclic -= listener.OnEvent;
            OnSearch -= listener.OnEvent;
        }

		#endregion
	}
}
