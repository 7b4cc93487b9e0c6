/*
 * Base for every hardware port: it holds type, vendor and channel and runs open, close and flush
 * through one pattern. Each public method locks the per-instance logger, calls the abstract hook
 * and wraps any exception in a CommunicationPortError naming the channel. It raises its event only
 * after success. Subclasses add their own traffic methods on the same lock and extend Subscribe
 * and Unsubscribe. TryParse recognises a port from text by asking each port family in a fixed
 * order.
 */
using System;
using System.Xml.Serialization;
using Selvinex.Common;

namespace Selvinex.IO
{
	public abstract class CommunicationPort
	{
		#region Interne Felder

		/// <summary>
		/// Besides logging, this object is the lock that serialises all hook calls of the instance,
		/// including those made in CanPort and FlowPort.
		/// </summary>
		internal DebugLogger logger;

		#endregion

		#region Interne Methoden

		/// <summary>
		/// These hooks are called only by Open, Close and Flush under lock(logger); any exception
		/// they throw reaches the caller as a CommunicationPortError.
		/// </summary>
		protected abstract void OpenPort();
		protected abstract void ClosePort();
		protected abstract void FlushPort();

		#endregion

		#region Öffentliche Felder

		/// <summary>
		/// Typ der Schnittstelle.
		/// </summary>
		public CommunicationPortInterfaceType Type { get; private set; }

		/// <summary>
		/// Hersteller der Schnittstellenhardware.
		/// </summary>
		public CommunicationPortInterfaceVendor Vendor { get; private set; }

		/// <summary>
		/// Bezeichner des Kanals auf dem die Annschluss benutzt wird.
		/// </summary>
		public string Channel { get; private set; }

		/// <summary>
		/// Gibt an, ob die Verbindung geöffnet wurde oder nicht.
		/// </summary>
		public bool Active { get; protected set; }

		/// <summary>
		/// Bezeichner der Schnittstelle.
		/// </summary>
		public string Name
		{
			// Type, vendor and channel in this order; subclasses append further segments in their
			// ToString.
			get => Strings.WordSequence(Type, Vendor, Channel);
		}

		#endregion

		#region Ereignisse

		/// <summary>
		/// Ereignis bei Öffnen der Schnittstelle.
		/// </summary>
		public event Action<OpenEvent> OnOpen = delegate { };

		/// <summary>
		/// Ereignis beim Schliessen der Schnittstelle.
		/// </summary>
		public event Action<CloseEvent> OnClose = delegate { };

		/// <summary>
		/// Ereignis beim Leeren des Schnittstellenpuffers.
		/// </summary>
		public event Action<FlushEvent> OnFlush = delegate { };

		#endregion

		#region Ereignisklassen

		/// <summary>
		/// Stellt Informationen zu einem Verbindungsöffnen-Vorgang bereit.
		/// </summary>
		public class OpenEvent : TimeEvent
		{
			/// <summary>
			/// Bezeichner des geöffneten Verbindungskanals.
			/// </summary>
			public string Port { get; private set; }

			/// <remarks/>
			internal OpenEvent (CommunicationPort port) : base (port)
			{
				// The text is taken when the event is created, so it includes whatever the
				// subclass ToString adds, such as the CAN baud segment.
				Port = port.ToString();
			}

			///<inheritdoc/>
			public override string ToString ()
			{
				return Strings.WordSequence(base.ToString(), Port);
			}
		}

		/// <summary>
		/// Stellt Informationen zu einem Verbindungsschließen-Vorgang bereit.
		/// </summary>
		public class CloseEvent : TimeEvent
		{
			/// <summary>
			/// Bezeichner des geschlossenen Verbindungskanals.
			/// </summary>
			public string Port { get; private set; }

			/// <remarks/>
			internal CloseEvent (CommunicationPort port) : base (port)
			{
				Port = port.ToString();
			}

			///<inheritdoc/>
			public override string ToString ()
			{
				return Strings.WordSequence(base.ToString(), Port);
			}
		}

		/// <summary>
		/// Stellt Informationen zu einem Schnittstellenpuffer-Leeren-Vorgang bereit.
		/// </summary>
		public class FlushEvent : TimeEvent
		{
			/// <summary>
			/// Bezeichner des geleerten Verbindungskanals.
			/// </summary>
			public string Port { get; private set; }

			/// <remarks/>
			internal FlushEvent (CommunicationPort port) : base (port)
			{
				Port = port.ToString();
			}

			///<inheritdoc/>
			public override string ToString ()
			{
				return Strings.WordSequence(base.ToString(), Port);
			}
		}

		#endregion

		#region Öffentliche Methoden

		///<inheritdoc/>
		protected CommunicationPort (CommunicationPortInterfaceType type, CommunicationPortInterfaceVendor vendor,
		string channel)
		{
			// The logger is created first, so the lock object exists before any method can run.
			logger = new DebugLogger(this);
			Type = type;
			Vendor = vendor;
			Channel = channel;
		}

		///<inheritdoc/>
		public override string ToString ()
		{
			return Name;
		}

		/// <summary>
		/// Erkennt eine bekannte Schnittstelle innerhalb einer gegebenen Zeichenkette.
		/// </summary>
		public static bool TryParse (string s, out CommunicationPort result)
		{
			// The first family that accepts the text wins; a description matching none leaves
			// result null and returns false.
			result = null;
			if (FlowPort.TryParse(s, out FlowPort flowPort))
				result = flowPort;
			else if (CanPort.TryParse(s, out CanPort canPort))
				result = canPort;
			else if (CyclicPort.TryParse(s, out CyclicPort cyclicPort))
				result = cyclicPort;
			else if (SingleUsbPort.TryParse(s, out SingleUsbPort sUsbPort))
				result = sUsbPort;
			else if (MultiUsbPort.TryParse(s, out MultiUsbPort mUsbPort))
				result = mUsbPort;
			else if (TcpPort.TryParse(s, out TcpPort tcpPort))
				result = tcpPort;
			else if (IolinkPort.TryParse(s, out IolinkPort iolinkPort))
				result = iolinkPort;
			else if (GenericEthernet.TryParse(s, out GenericEthernet genEthernet))
				result = genEthernet;
			return result != null;
		}

		/// <summary>
		/// Führt den Öffnen-Vorgang für die Schnittstelle aus.
		/// </summary>
		public void Open ()
		{
			try
			{
				lock (logger)
					OpenPort();
			}
			catch (Exception ex) { throw new CommunicationPortError(TEXT_OPEN_FAILED, this, ex); }
			// Active becomes true only after OpenPort returned; a failed open leaves it unchanged.
			Active = true;
			OnOpen(new OpenEvent(this));
		}
		private static readonly LocalizerText TEXT_OPEN_FAILED = ("Failed to open the port {0}!", "Fehler beim Öffnen der Schnittstelle {0}!");

		/// <summary>
		/// Führt den Schließen-Vorgang für die Schnittstelle aus.
		/// </summary>
		public void Close ()
		{
			// Active is cleared before the hook runs, so the port counts as inactive even when
			// ClosePort throws.
			Active = false;
			try
			{
				lock (logger)
					ClosePort();
			}
			catch (Exception ex) { throw new CommunicationPortError(TEXT_CLOSE_FAILED, this, ex); }
			// OnClose is raised only after ClosePort succeeded, and outside the lock.
			OnClose(new CloseEvent(this));
		}
		private static readonly LocalizerText TEXT_CLOSE_FAILED = ("Failed to close the port {0}!", "Fehler beim Schließen der Schnittstelle {0}!");

		/// <summary>
		/// Führt den Entleeren-Vorgang für den Schnittstellenpuffer aus.
		/// </summary>
		public void Flush ()
		{
			// Flush follows the same order of lock, wrap and raise; OnFlush is skipped when
			// FlushPort throws.
			try
			{
				lock (logger)
					FlushPort();
			}
			catch (Exception ex) { throw new CommunicationPortError(TEXT_FLUSH_FAILED, this, ex); }
			OnFlush(new FlushEvent(this));
		}
		private static readonly LocalizerText TEXT_FLUSH_FAILED = ("Failed to flush buffer of the port {0}!", "Fehler beim Leeren des Puffers von der Schnittstelle {0}!");

		/// <summary>
		/// Abonniert die Ereignisse dieser Schnittstelle für den gegebenen Beobachter.
		/// </summary>
		public virtual void Subscribe (IListener listener)
		{
			// Virtual so that subclasses can add their own events after calling this base version.
			OnOpen += listener.OnEvent;
			OnClose += listener.OnEvent;
			OnFlush += listener.OnEvent;
		}

		/// <summary>
		/// Hebt die Abonnement der Ereignisse dieser Schnittstelle für den gegebenen Beobachter auf.
		/// </summary>
		public virtual void Unsubscribe (IListener listener)
		{
			OnOpen -= listener.OnEvent;
			OnClose -= listener.OnEvent;
			OnFlush -= listener.OnEvent;
		}

		#endregion
	}
}
