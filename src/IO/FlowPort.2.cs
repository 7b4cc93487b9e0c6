using System;
using Selvinex.Common;

namespace Selvinex.IO
{
	// Datenfluss-orientierte Kommunikationsschnittstelle
	// ist asynchron (empfangen vermeidet Blockade von send durch eigenen Thread)
	// und gibt alle gesendeten/empfangenen Bytes als Listener-Event aus
	public abstract class FlowPort : CommunicationPort
	{

		// Events
		public class SendEvent : TimeEvent
		{
			public byte[]			Data { get ; private set ; }
			internal SendEvent ( FlowPort port, byte[] data ) : base( port ) { Data = data ; }
			public override string	ToString () { return Strings.WordSequence( base.ToString(), BitConverter.ToString( Data ) ) ; }
		}
		/// <summary>
		/// Empty handlers let the events be raised without a null check.
		/// </summary>
		public event Action<SendEvent>			OnSend = evt => { } ;
		public class ReceiveEvent : TimeEvent
		{
			public byte[]			Data { get ; private set ; }
			internal ReceiveEvent ( FlowPort port, byte[] data ) : base( port ) { Data = data ; }
			public override string	ToString () { return Strings.WordSequence( base.ToString(), BitConverter.ToString( Data ) ) ; }
		}
		public event Action<ReceiveEvent>		OnReceive = evt => { } ;


		// Konstruktor
		protected FlowPort ( CommunicationPortInterfaceType type, CommunicationPortInterfaceVendor vendor, string channel )
			: base( type, vendor, channel ) { }

		// statische Bildung
		public static bool TryParse ( string s, out FlowPort result )
		{
			// Serial formats are tried before TCP, so a string matching both becomes a serial
			// port.
			result =				null ;
			SerialPort			serialPort ;
			if ( SerialPort.TryParse( s, out serialPort ) ) {
				result =			serialPort ;
			}
			else {
				TcpPort			tcpPort ;
				if ( TcpPort.TryParse( s, out tcpPort ) )
					result =		tcpPort ;
			}
			return result != null ;
		}


		// Daten senden
		protected abstract void		SendData ( byte[] data ) ;
		public void					Send ( byte[] data )
		{
			// Locking on the logger serializes transfers with other users of that lock, so they
			// cannot interleave.
			try { lock ( logger )
				SendData( data ) ;
			}
			catch ( Exception e ) { throw new CommunicationPortError( FlowPortErrorCode.SendFailed, this, e ) ; }
			// The event fires only after a successful send; a failure is wrapped and no event is
			// raised.
			OnSend( new SendEvent( this, data ) ) ;
		}

		// Daten empfangen
		protected abstract void		ReceiveData ( int limit, out byte[] data ) ;
		public bool					Receive ( int limit, out byte[] data )
		{
			try { lock ( logger )
				ReceiveData( limit, out data ) ;
			}
			catch ( Exception e ) { throw new CommunicationPortError( FlowPortErrorCode.ReceiveFailed, this, e ) ; }
			// Null data means nothing arrived; only received bytes are reported.
			if ( data != null )
				OnReceive( new ReceiveEvent( this, data ) ) ;
			return data != null ;
		}


		// aus CommunicationPort geerbt:
		public override void		Subscribe ( IListener listener )
		{
			// Listeners get both the base events and the send and receive events; Unsubscribe must
			// remove the same set.
			base.Subscribe( listener ) ;
			OnSend += listener.OnEvent ;
			OnReceive += listener.OnEvent ;
		}
		public override void		Unsubscribe ( IListener listener )
		{
			base.Unsubscribe( listener ) ;
			OnSend -= listener.OnEvent ;
			OnReceive -= listener.OnEvent ;
		}
	}
}
