/*
 * Data-stream ports that move raw byte arrays. Send and Receive take the shared logger lock, call
 * the subclass hooks SendData and ReceiveData and wrap failures in a CommunicationPortError. They
 * raise OnSend or OnReceive only after success. Subscribe and Unsubscribe extend the base
 * registration with these two events, and TryParse recognises serial, TCP and RTU Modbus ports in
 * that order.
 */
using System;
using System.Xml.Serialization;
using Selvinex.Common;

namespace Selvinex.IO
{
	public abstract class FlowPort : CommunicationPort
	{
		#region Interne Methoden

		/// <summary>
		/// ReceiveData gets the caller's limit unchanged and must return null when nothing was
		/// received; an empty array still counts as received.
		/// </summary>
		protected abstract void SendData (byte [] data);
		protected abstract void ReceiveData (int limit, out byte [] data);

		#endregion

		#region Ereignisse

		/// <summary>
		/// Ereignis bei Senden vom Datenpaket.
		/// </summary>
		public event Action<SendEvent> OnSend = delegate { };

		/// <summary>
		/// Ereignis beim Empfangen von Datenpaket.
		/// </summary>
		public event Action<ReceiveEvent> OnReceive = delegate { };

		#endregion

		#region Datenklassen

		/// <summary>
		/// Stellt Informationen zu einem Datenstrom-Sendevorgang bereit.
		/// </summary>
		public class SendEvent : TimeEvent
		{
			/// <summary>
			/// Sendedaten.
			/// </summary>
			public byte [] Data { get; private set; }

			/// <remarks/>
			internal SendEvent (FlowPort port, byte [] data) : base (port)
			{
				Data = data;
			}

			///<inheritdoc/>
			public override string ToString ()
			{
				// Bytes appear as hyphen-separated hex pairs, e.g. {0x01, 0xAB} becomes "01-AB".
				return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
			}
		}

		/// <summary>
		/// Stellt Informationen zu einem Datenstrom-Empfangsvorgang bereit.
		/// </summary>
		public class ReceiveEvent : TimeEvent
		{
			/// <summary>
			/// Empfangene Daten.
			/// </summary>
			public byte [] Data { get; private set; }

			/// <remarks/>
			internal ReceiveEvent (FlowPort port, byte [] data) : base (port)
			{
				Data = data;
			}

			///<inheritdoc/>
			public override string ToString ()
			{
				return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
			}
		}

		#endregion

		#region Öffentliche Methoden

		///<inheritdoc/>
		protected FlowPort (CommunicationPortInterfaceType type, CommunicationPortInterfaceVendor vendor,
		string channel)
		: base (type, vendor, channel)
		{
		}

		/// <summary>
		/// Ließt eine Schnittstelle sowie Baudrate aus einer Zeichenkette aus.
		/// </summary>
		public static bool TryParse (string s, out FlowPort result)
		{
			// The first matching type wins; with no match result stays null and false is returned.
			result = null;
			if (SerialPort.TryParse(s, out SerialPort serial))
				result = serial;
			else if (TcpPort.TryParse(s, out TcpPort tcp))
				result = tcp;
			else if (RtuModbus.TryParse(s, out RtuModbus rtu))
				result = rtu;
			return result != null;
		}

		/// <summary>
		/// Führt den Senden-Vorgang für ein gegebenes Datenpaket aus.
		/// </summary>
		public void Send (byte[] data)
		{
			try
			{
				lock (logger)
					SendData(data);
			}
			catch (Exception ex) { throw new CommunicationPortError(TEXT_SEND_FAILED, this, ex); }
			// The event holds the array that was passed in, and listeners run outside the lock.
			OnSend(new SendEvent(this, data));
		}
		private static readonly LocalizerText TEXT_SEND_FAILED = ("Failed to send with the port {0}!", "Fehler beim Senden mit der Schnittstelle {0}!");

		/// <summary>
		/// Führt den Empfangen-Vorgang für ein Datenpaket aus.
		/// </summary>
		/// <returns>Gibt an ob ein Datenpaket empfangen wurde oder nicht.</returns>
		public bool Receive (int limit, out byte [] data)
		{
			try
			{
				lock (logger)
					ReceiveData(limit, out data);
			}
			catch (Exception ex) { throw new CommunicationPortError(TEXT_RECEIVE_FAILED, this, ex); }
			// Null means nothing arrived: no event is raised and false is returned.
			if (data != null)
				OnReceive(new ReceiveEvent(this, data));
			return data != null;
		}
		private static readonly LocalizerText TEXT_RECEIVE_FAILED = ("Failed to receive with the port {0}!", "Fehler beim Empfangen mit der Schnittstelle {0}!");

		/// <summary>
		/// Abonniert die Ereignisse dieser Schnittstelle für den gegebenen Beobachter.
		/// </summary>
		public override void Subscribe (IListener listener)
		{
			// Base events are registered first, then the stream events; Unsubscribe removes the
			// same set.
			base.Subscribe(listener);
			OnSend += listener.OnEvent;
			OnReceive += listener.OnEvent;
		}

		/// <summary>
		/// Hebt die Abonnement der Ereignisse dieser Schnittstelle für den gegebenen Beobachter auf.
		/// </summary>
		public override void Unsubscribe (IListener listener)
		{
			base.Unsubscribe(listener);
			OnSend -= listener.OnEvent;
			OnReceive -= listener.OnEvent;
		}

		#endregion
	}
}
