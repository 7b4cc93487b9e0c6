/*
 * Adds CAN-frame traffic to the generic port: sending frames, polling for received frames, setting
 * an identifier acceptance window and tracking the bus state. Each public method takes the logger
 * lock and calls one abstract hook that a vendor subclass implements. It wraps any exception in a
 * CommunicationPortError and raises its event only after the hook returned. The bus state is reset
 * to Active when the port opens and is then changed only by ReceiveFrame, so Receive can compare
 * it before and after to report transitions. TryParse passes a text description to each known
 * vendor subclass in turn.
 */
using System;
using System.Xml.Serialization;
using Selvinex.Common;

namespace Selvinex.IO
{
	public abstract class CanPort : CommunicationPort
	{
		#region Interne Felder

		public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.CAN;
		/// <summary>
		/// Marks the baud segment in the text form; ToString writes it before the numeric enum
		/// value, and the vendor TryParse methods strip it before calling Enum.TryParse.
		/// </summary>
		protected const string BAUD_PREFIX = "@";
		/// <summary>
		/// Data bytes in one full CAN frame.
		/// </summary>
		public const int CAN_FRAME_SIZE = CanFrame.MAX_LENGTH;
		/// <summary>
		/// Last known bus state, shared by OpenPort, which resets it, and Receive, which passes it
		/// by reference to ReceiveFrame.
		/// </summary>
		private CanPortBusState state;

		#endregion

		#region Interne Methoden

		/// <summary>
		/// These hooks run only inside lock(logger), called by the public wrappers. ReceiveFrame
		/// must leave the frame null when nothing usable arrived, and it may overwrite the state it
		/// is given.
		/// </summary>
		protected abstract void OpenCan();
		protected abstract void SendFrame(CanFrame frame);
		protected abstract void ReceiveFrame(out CanFrame frame, ref CanPortBusState state);
		protected abstract void AcceptRange(uint first, uint last);

		#endregion

		#region Eigenschaften

		/* Das System auf dem die Schnittstelle benutzt wird, muss die CAN-Baudrate kennen und einstellen.
		 * Der Master muss daher über diese Eigenschaft Kenntnis der eigenen Baudrate haben, was nicht bedeutet,
		 * dass diese zwingend auf dem Systembus kommuniziert werden muss! */

		/// <summary>
		/// Konfigurierte Übertragungsrate des CANs.
		/// </summary>
		public CanPortBaudRate Rate { get; private set; }

		#endregion

		#region Ereignisse

		/// <summary>
		/// Ereignis bei Senden einer CAN-Nachricht.
		/// </summary>
		public event Action<SendEvent> OnSend = delegate { };

		/// <summary>
		/// Ereignis beim Empfangen einer CAN-Nachricht.
		/// </summary>
		public event Action<ReceiveEvent> OnReceive = delegate { };

		/// <summary>
		/// Ereignis bei bei einen Statuswechsel des CAN-Busses.
		/// </summary>
		public event Action<StateEvent> OnState = delegate { };

		/// <summary>
		/// Ereignis beim ändern des Nachrichtenfilters.
		/// </summary>
		public event Action<AcceptEvent> OnAccept = delegate { };

		#endregion

		#region Ereignisklassen

		/// <summary>
		/// Stellt Informationen zu einem CAN-Frame-Sendevorgang bereit.
		/// </summary>
		public class SendEvent : TimeEvent
		{
			/// <summary>
			/// Gesendeter CAN-Frame.
			/// </summary>
			public CanFrame Frame { get; private set; }

			/// <remarks/>
			internal SendEvent (CanPort port, CanFrame frame) : base (port)
			{
				Frame = frame;
			}

			///<inheritdoc/>
			public override string ToString ()
			{
				return Strings.WordSequence(base.ToString(), Frame);
			}
		}

		/// <summary>
		/// Stellt Informationen zu einem CAN-Frame-Empfangsvorgang bereit.
		/// </summary>
		public class ReceiveEvent : TimeEvent
		{
			/// <summary>
			/// Empfangener CAN-Frame.
			/// </summary>
			public CanFrame Frame { get; private set; }

			/// <remarks/>
			internal ReceiveEvent (CanPort port, CanFrame frame) : base (port)
			{
				Frame = frame;
			}

			///<inheritdoc/>
			public override string ToString ()
			{
				return Strings.WordSequence(base.ToString(), Frame);
			}
		}

		/// <summary>
		/// Stellt Informationen zu einem CAN-Busstatusübergang bereit.
		/// </summary>
		public class StateEvent : TimeEvent
		{
			/// <summary>
			/// Neuer Busstatus.
			/// </summary>
			public CanPortBusState State { get; private set; }

			/// <remarks/>
			internal StateEvent (CanPort port, CanPortBusState state) : base (port)
			{
				State = state;
			}

			///<inheritdoc/>
			public override string ToString ()
			{
				return Strings.WordSequence(base.ToString(), State);
			}
		}

		/// <summary>
		/// Stellt Informationen zu einer CAN-Filtereinstellung bereit.
		/// </summary>
		public class AcceptEvent : TimeEvent
		{
			/// <summary>
			/// Beginn des Identifier-Fensters.
			/// </summary>
			public uint First { get; private set; }

			/// <summary>
			/// Ende des Identifier-Fensters.
			/// </summary>
			public uint Last { get; private set; }

			/// <remarks/>
			internal AcceptEvent (CanPort port, uint first, uint last) : base (port)
			{
				First = first;
				Last = last;
			}

			///<inheritdoc/>
			public override string ToString ()
			{
				// Identifiers appear as uppercase hex without a prefix, e.g. 416 becomes "1A0".
				return Strings.WordSequence(base.ToString(), First.ToString("X"), Last.ToString("X"));
			}
		}

		#endregion

		#region Öffentliche Methoden

		///<inheritdoc/>
		protected CanPort (CommunicationPortInterfaceVendor vendor, string channel, CanPortBaudRate rate)
		: base(CommunicationPortInterfaceType.CAN, vendor, channel)
		{
			Rate = rate;
		}

		///<inheritdoc/>
		public override string ToString ()
		{
			// Appends the baud segment to Name, giving type, vendor, channel and "@" plus the rate
			// number: the four words that EsdCan.TryParse reads back.
			return Strings.WordSequence(base.ToString(), $"{BAUD_PREFIX}{(int)Rate}");
		}

		/// <summary>
		/// Ließt eine Schnittstelle, einen Baudratenbezeichner sowie eine (optionale) Adresse aus einer Zeichenkette aus.
		/// </summary>
		public static bool TryParse (string s, out CanPort result)
		{
			// The first subclass that accepts the text wins, so this order decides between
			// overlapping formats; with no match result stays null and false is returned.
			result = null;
			if (EsdCan.TryParse(s, out EsdCan esd))
				result = esd;
			else if (VectorCan.TryParse(s, out VectorCan vector))
				result = vector;
			else if (PeakCan.TryParse(s, out PeakCan peak))
				result = peak;
			else if (IxxatCan.TryParse(s, out IxxatCan ixxat))
				result = ixxat;
			else if (IxxatSimplyCan.TryParse(s, out IxxatSimplyCan ixxatSimply))
				result = ixxatSimply;
			else if (SoftingCan.TryParse(s, out SoftingCan softing))
				result = softing;
			return result != null;
		}

		///<inheritdoc/>
		protected override void OpenPort ()
		{
			// The state is reset only after OpenCan succeeds, so a reopened port starts from
			// Active; if OpenCan throws, the state stays unchanged.
			OpenCan();
			state = CanPortBusState.Active;
		}

		/// <summary>
		/// Führt den Sendevorgang für einen CAN-Frame aus.
		/// </summary>
		public void Send (CanFrame frame)
		{
			try
			{
				// Because OnSend is raised after the try block, listeners run outside the lock and
				// only for frames the hook accepted.
				lock (logger)
					SendFrame(frame);
			}
			catch (Exception ex) { throw new CommunicationPortError(TEXT_SEND_FAILED, this, ex); }
			OnSend(new SendEvent(this, frame));
		}
		private static readonly LocalizerText TEXT_SEND_FAILED = ("Failed to send with the CAN port {0}!", "Fehler beim Senden mit der CAN-Schnittstelle {0}!");

		/// <summary>
		/// Führt den Empfangsvorgang für einen CAN-Frame aus.
		/// </summary>
		/// <returns>Gibt an ob ein Frame empfangen wurde oder nicht.</returns>
		public bool Receive (out CanFrame frame)
		{
			// The snapshot lets a status message handled inside ReceiveFrame be detected by
			// comparison.
			CanPortBusState stateBefore, stateAfter;
			try
			{
				lock (logger)
				{
					stateBefore = state;
					ReceiveFrame(out frame, ref state);
					stateAfter = state;
				}
			}
			catch (Exception ex) { throw new CommunicationPortError(TEXT_RECEIVE_FAILED, this, ex); }
			// A state change is reported before any frame. A pure status message yields a null
			// frame, so the call returns false even though the state changed.
			if (stateAfter != stateBefore)
				OnState(new StateEvent(this, stateAfter));
			if (frame != null)
				OnReceive(new ReceiveEvent(this, frame));
			return frame != null;
		}
		private static readonly LocalizerText TEXT_RECEIVE_FAILED = ("Failed to receive with the CAN port {0}!", "Fehler beim Empfangen mit der CAN-Schnittstelle {0}!");

		/// <summary>
		/// Setzt den Identifier-Filter für die Annahme von empfangenen CAN-Frames.
		/// </summary>
		public void Accept (uint first, uint last)
		{
			// Both bounds are inclusive and passed on unchanged; OnAccept is raised only when
			// AcceptRange did not throw.
			try
			{
				lock (logger)
					AcceptRange(first, last);
			}
			catch (Exception ex) { throw new CommunicationPortError(TEXT_ACCEPT_FAILED, this, ex); }
			OnAccept(new AcceptEvent(this, first, last));
		}
		private static readonly LocalizerText TEXT_ACCEPT_FAILED = ("Failed to change the acceptance filter at the CAN port {0}!", "Fehler beim Ändern des Akzeptanzfilters von der CAN-Schnittstelle {0}!");

		/// <summary>
		/// Setzt den Identifier-Filter für die Annahme von empfangenen CAN-Frames für einen einzelnen Identifier.
		/// </summary>
		public void Accept (uint identifier)
		{
			// A window of one identifier, e.g. Accept(0x100) passes 0x100 as both first and last.
			Accept(identifier, identifier);
		}

		///<inheritdoc/>
		public override void Subscribe (IListener listener)
		{
			// The base version registers the open, close and flush events; Unsubscribe must remove
			// the same handlers. Every event starts with an empty delegate, so it can be raised
			// without a null check.
			base.Subscribe(listener);
			OnSend += listener.OnEvent;
			OnReceive += listener.OnEvent;
			OnState += listener.OnEvent;
			OnAccept += listener.OnEvent;
		}

		///<inheritdoc/>
		public override void Unsubscribe (IListener listener)
		{
			base.Unsubscribe(listener);
			OnSend -= listener.OnEvent;
			OnReceive -= listener.OnEvent;
			OnState -= listener.OnEvent;
			OnAccept -= listener.OnEvent;
		}

		#endregion
	}
}
