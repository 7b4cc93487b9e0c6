using System;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
	// serielle Kommunikations-Schnittstelle
	public abstract class SerialPort : FlowPort
	{

		// Konstanten
		public const CommunicationPortInterfaceType		INTERFACE_TYPE =				CommunicationPortInterfaceType.Serial ;
		protected const string							BAUD_PREFIX =					"@" ;

		// Eigenschaften
		public SerialPortBaudRate						Rate { get ; private set ; }


		// Konstruktor
		protected SerialPort ( CommunicationPortInterfaceVendor vendor, string channel, SerialPortBaudRate rate )
			: base( CommunicationPortInterfaceType.Serial, vendor, channel ) { Rate = rate ; }

		// DebugPrint
		public override string			ToString () { return Strings.WordSequence( base.ToString(), BAUD_PREFIX + (int) Rate ) ; }

		// statische Bildung
		public static bool TryParse ( string s, out SerialPort result )
		{
			// Generic serial is tried first, so it wins for a string both parsers accept.
			result =				null ;
			GenericSerial			gs ;
			if ( GenericSerial.TryParse( s, out gs ) )
				result =			gs ;
			else {
				SelvinexSerial		ss ;
				if ( SelvinexSerial.TryParse( s, out ss ) )
					result =		ss ;
			}
			return result != null ;
		}

		// Übertragungszeit berechnen
		public int						TransferTime ( int amount )
		{
			// Ten bits per byte; e.g. 100 bytes at 9600 baud gives 104, in milliseconds.
			return					(int) ( 10000L * amount / (int) Rate ) ;
		}
	}


	// selvinex serielle Kommunikations-Schnittstelle via Ftdi2XX
	public class SelvinexSerial : SerialPort
	{

		// Konstanten
		public const CommunicationPortInterfaceVendor	INTERFACE_VENDOR =				CommunicationPortInterfaceVendor.SELVINEX ;
		private const string							USB_PREFIX =					"USB" ;								// USB-Modulnummer
		public const UInt16								SELVINEX_PID =					0xA241 ;							// selvinex PID

		// Handle
		private FtdiDevice								device ;

		// Eigenschaften
		public byte										Usb { get { return device.Index ; } }

		// Konstruktor
		public SelvinexSerial ( byte usb, SerialPortBaudRate rate )
			: base( INTERFACE_VENDOR, USB_PREFIX + usb, rate ) { device = new FtdiDevice( usb ) ; }

		// statische Bildung
		public static bool TryParse ( string s, out SelvinexSerial result )
		{
			result =				null ;
			
			byte				usb ;
			SerialPortBaudRate	baudRate ;			
			string[]			tokens =
								Strings.GetWords( s ) ;
			// Expected form is four words: type, vendor, USB plus index, at-sign plus baud-rate
			// enum name or value.
			if (	tokens.Length == 4 
					&& tokens[0] == CommunicationPortInterfaceType.Serial.ToString()
					&& tokens[1] == INTERFACE_VENDOR.ToString()
					&& tokens[2].StartsWith( USB_PREFIX ) && Byte.TryParse( tokens[2].Substring( USB_PREFIX.Length ), out usb )
					&& tokens[3].StartsWith( BAUD_PREFIX ) && Enum.TryParse( tokens[3].Substring( BAUD_PREFIX.Length ), out baudRate )
			) {
				result =		new SelvinexSerial( usb, baudRate ) ;
			}
			return result != null ;
		}


		// Datenfluss-Routinen
		protected override void		OpenPort ()
		{
			// Port öffnen
			if	( device.Open().Pid != SELVINEX_PID ) {
				// ungültige Schnittstelle
				device.Close() ;
				// Any other device at this index is closed again and reported as not found.
				Ftd2xx.Assert( Ftd2xxReturnCode.DeviceNotFound ) ;
			}

			// Parameter setzen
			device.SetCommunicationParameters( (uint) Rate, 8, 0, 0, 1, 1000 ) ;
		}
		protected override void		ClosePort () { device.Close() ; }
		protected override void		FlushPort () { device.Flush() ; }
		protected override void		SendData ( byte[] data ) { device.Send( data ) ; }
		protected override void		ReceiveData ( int limit, out byte[] data ) { device.Receive( limit, out data ) ; }


		// selvinex USB-Modul nach Schnittstellen durchsuchen
		public static byte[] Find ()
		{
			var		scanner =		new SelvinexSerialScan() ;
			scanner.Launch() ;
			// Waits up to 3000 ms for the scan; if it is not done, the empty initial result or
			// whatever was set is returned.
			scanner.Terminate( 3000 ) ;
			return	scanner.Result ;
		}
	}

	// selvinex USB-Modul im Hintergrund suchen
	public class SelvinexSerialScan : TaskThread
	{
		/// <summary>
		/// Starts empty so a scan that never finishes still yields an array, not null.
		/// </summary>
		public byte[]			Result = new byte[0] ;	// gefundene Module
		protected override void	ExecuteTask () { Result = GetAvailable() ; }

		// selvinex serielle USB-Module vom OS holen
		public static byte[] GetAvailable ()
		{
			var			list =
							new System.Collections.Generic.List<byte>() ;
			foreach ( var entry in FtdiDevice.GetDeviceList() )
				if ( entry.Pid == SelvinexSerial.SELVINEX_PID )
					list.Add( entry.Index ) ;
			return		list.ToArray() ;
		}
	}
}
