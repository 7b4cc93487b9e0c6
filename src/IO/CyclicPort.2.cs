using System;
using Selvinex.Common;

namespace Selvinex.IO
{
	// zyklisch orientierte Kommunikationsschnittstelle
	// ist synchron (die Slaves auf der Schnittstelle sind vorkonfiguriert)
	// besitzt eine Slaveliste
	// azyklische IO-Manager (DeviceIO, DeviceParam) sind als CyclicPortSlave
	// zyklische IO-Manager (DeviceChannel) sind beim CyclicPort
	// gibt alle gesendeten/empfangenen Bytes, Writes und Reads als Listener-Event aus
	public abstract class CyclicPort : CommunicationPort
	{

		// Daten
		public CyclicPortSlave[]		Slaves { get ; private set ; }


		// Slaves erzeugen
		protected abstract CyclicPortSlave[]	OpenCyclicPort () ;

		// Konstruktor
		protected CyclicPort ( CommunicationPortInterfaceType type, CommunicationPortInterfaceVendor vendor, string channel )
			: base( type, vendor, channel ) { Slaves = new CyclicPortSlave[] { } ; }

		// statische Bildung
		public static bool TryParse ( string s, out CyclicPort result )
		{
			result =				null ;
			ProfibusPort		profibusPort ;
			if ( ProfibusPort.TryParse( s, out profibusPort ) ) {
				result =			profibusPort ;
			}
			else {
				ProfinetPort	profinetPort ;
				if ( ProfinetPort.TryParse( s, out profinetPort ) )
					result =		profinetPort ;
			}
			return result != null ;
		}

		// Manager verbinden
		protected override void			OpenPort () {
			// The slave list is replaced on every open; until then it is empty.
			Slaves =				OpenCyclicPort() ;
		}

		// FlushPort kann nicht implementiert werden, weil es Slave-unabhängig ist
		protected override void			FlushPort () { }


		// Daten senden
		protected abstract void		SendData ( CyclicPortSlave slave, byte[] data ) ;
		public void					Send ( CyclicPortSlave slave, byte[] data )
		{
			// Same logger lock as the other transfers, keeping sends, receives, reads and writes
			// on this port from overlapping.
			try { lock ( logger )
				SendData( slave, data ) ;
			}
			catch ( Exception e ) { throw new CommunicationPortError( CyclicPortErrorCode.SendFailed, this, slave.Name, e ) ; }
			OnSend( new SendEvent( this, slave, data ) ) ;
		}
		public class SendEvent : TimeEvent
		{
			public CyclicPortSlave	Slave { get ; private set ; }
			public byte[]			Data { get ; private set ; }
			internal SendEvent ( CyclicPort port, CyclicPortSlave slave, byte[] data ) : base( port ) { Slave = slave ; Data = data ; }
			public override string	ToString () { return Strings.WordSequence( base.ToString(), Slave , BitConverter.ToString( Data ) ) ; }
		}
		public event Action<SendEvent>			OnSend = evt => { } ;


		// Daten empfangen
		protected abstract void		ReceiveData ( CyclicPortSlave slave, out byte[] data, out CyclicPortDiagnostics diagnostics ) ;
		public bool					Receive ( CyclicPortSlave slave, out byte[] data )
		{
			CyclicPortDiagnostics	diagnostics ;
			try { lock ( logger )
				ReceiveData( slave, out data, out diagnostics ) ;
			}
			catch ( Exception e ) { throw new CommunicationPortError( CyclicPortErrorCode.ReceiveFailed, this, slave.Name, e ) ; }
			// Diagnostics are reported before the data, and even when no data arrived.
			if ( diagnostics != null )
				OnDiagnostics( new DiagnosticsEvent( this, slave, diagnostics ) ) ;
			if ( data != null )
				OnReceive( new ReceiveEvent( this, slave, data ) ) ;
			// False means no data arrived, not a failure; failures always throw.
			return data != null ;
		}
		public class ReceiveEvent : TimeEvent
		{
			public CyclicPortSlave	Slave { get ; private set ; }
			public byte[]			Data { get ; private set ; }
			internal ReceiveEvent ( CyclicPort port, CyclicPortSlave slave, byte[] data ) : base( port ) { Slave = slave ; Data = data ; }
			public override string	ToString () { return Strings.WordSequence( base.ToString(), Slave, BitConverter.ToString( Data ) ) ; }
		}
		public event Action<ReceiveEvent>		OnReceive = evt => { } ;
		public class DiagnosticsEvent : TimeEvent
		{
			public CyclicPortSlave	Slave { get ; private set ; }
			public CyclicPortDiagnostics Diagnostics { get ; private set ; }
			internal DiagnosticsEvent ( CyclicPort port, CyclicPortSlave slave, CyclicPortDiagnostics diagnostics )
				: base( port ) { Slave = slave ; Diagnostics = diagnostics ; }
			public override string	ToString () { return Strings.WordSequence( base.ToString(), Slave, Diagnostics ) ; }
		}
		public event Action<DiagnosticsEvent>	OnDiagnostics = evt => { } ;


		// DeviceIO-Schreiben
		protected abstract void		WriteData ( CyclicPortSlave slave, UInt16 index, byte[] data ) ;
		public void					Write ( CyclicPortSlave slave, UInt16 index, byte[] data )
		{
			try { lock ( logger )
				WriteData( slave, index, data ) ;
			}
			catch ( Exception e ) { throw new CommunicationPortError( CyclicPortErrorCode.WriteFailed, this, slave.Name, e ) ; }
			// Write events fire only after WriteData returns without an exception.
			OnWrite( new WriteEvent( this, slave, index, data ) ) ;
		}
		public class WriteEvent : TimeEvent
		{
			public CyclicPortSlave	Slave { get ; private set ; }
			public UInt16			Index { get ; private set ; }
			public byte[]			Data { get ; private set ; }
			internal WriteEvent ( CyclicPort port, CyclicPortSlave slave, UInt16 index, byte[] data )
				: base( port ) { Slave = slave ; Index = index ; Data = data ; }
			public override string	ToString () { return Strings.WordSequence( base.ToString(), Slave, Index, BitConverter.ToString( Data ) ) ; }
		}
		public event Action<WriteEvent>			OnWrite = evt => { } ;


		// DeviceIO-Lesen
		protected abstract byte[]	ReadData ( CyclicPortSlave slave, UInt16 index, byte length ) ;
		public byte[]				Read ( CyclicPortSlave slave, UInt16 index, byte length )
		{
			byte[]					data ;
			// The read result is reported as is, including null or a length differing from the
			// requested one.
			try { lock ( logger )
				data = ReadData( slave, index, length ) ;
			}
			catch ( Exception e ) { throw new CommunicationPortError( CyclicPortErrorCode.ReadFailed, this, slave.Name, e ) ; }
			OnRead( new ReadEvent( this, slave, index, data ) ) ;
			return data ;
		}
		public class ReadEvent : TimeEvent
		{
			public CyclicPortSlave	Slave { get ; private set ; }
			public UInt16			Index { get ; private set ; }
			public byte[]			Data { get ; private set ; }
			internal ReadEvent ( CyclicPort port, CyclicPortSlave slave, UInt16 index, byte[] data )
				: base( port ) { Slave = slave ; Index = index ; Data = data ; }
			public override string	ToString () { return Strings.WordSequence( base.ToString(), Slave, Index, BitConverter.ToString( Data ) ) ; }
		}
		public event Action<ReadEvent>			OnRead = evt => { } ;


		// aus CommunicationPort geerbt:
		public override void		Subscribe ( IListener listener )
		{
			// Every event subscribed here must also be removed in Unsubscribe, otherwise the
			// listener stays attached.
			base.Subscribe( listener ) ;
			OnSend += listener.OnEvent ;
			OnReceive += listener.OnEvent ;
			OnDiagnostics += listener.OnEvent ;
			OnWrite += listener.OnEvent ;
			OnRead += listener.OnEvent ;
		}
		public override void		Unsubscribe ( IListener listener )
		{
			base.Unsubscribe( listener ) ;
			OnSend -= listener.OnEvent ;
			OnReceive -= listener.OnEvent ;
			OnDiagnostics -= listener.OnEvent ;
			OnWrite -= listener.OnEvent ;
			OnRead -= listener.OnEvent ;
		}
	}
}
