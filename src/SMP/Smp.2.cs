using System;
using Selvinex.Common;


namespace Selvinex.SMP
{
	// Definiert Methoden zur Bearbeitung von SMP-Nachrichten
	public static class Smp
	{
		
		// Konvertierungsroutine für SMP-Nachrichten --> byte[]
		public static byte[] SerializeMessage ( ProtocolMessage message )
		{
			// serialisieren:
			byte[]		src =		new byte[ message.Data.Length+6 ] ;
			// Start byte: 5 marks a request, 3 only an error notification carrying CMD_ERROR,
			// every other message 7; DeserializeMessage accepts exactly these three.
			src[0] =				(byte)( message is RequestMessage ? 5 : message is ErrorNotification && message.Command == SmpCmdCode.CMD_ERROR ? 3 : 7 ) ;
			src[1] =				message.Address ;
			// Length byte counts the command byte plus data, so a frame is length+5 bytes;
			// Data.Length up to 0xFE keeps this within a byte.
			src[2] =				(byte)( message.Data.Length+1 ) ;
			src[3] =				(byte)( message.Command ) ;
			Buffer.BlockCopy( message.Data, 0, src, 4, message.Data.Length ) ;
			// CRC over everything but the last two bytes, appended in host byte order as
			// BitConverter yields it.
			Buffer.BlockCopy( BitConverter.GetBytes( Bytes.Crc16( src, 0, src.Length-2 ) ), 0, src, src.Length-2, 2 ) ;
			return src ;
		}

		// Konvertierungsroutine für byte[] --> SMP-Nachrichten
		public static bool DeserializeMessage ( byte[] data, int start, int amount, out int offset, out ProtocolMessage message )
		{
			offset =				-1 ;
			message =				null ;
			// Scans byte by byte for the first valid frame, so leading noise is skipped; fewer
			// than 6 bytes never matches.
			for ( int i=start; i<=start+amount-6; i++ ) {
				// Example: length byte 3 gives a 8-byte frame with 2 data bytes.
				int			nfsamount = data[i+2] + 5 ;
				if ( nfsamount >= 6 && nfsamount <= start+amount-i
					&& ( data[i] == 3 || data[i] == 5	|| data[i] == 7 )
					&& Bytes.Crc16( data, i, nfsamount-2 ) == BitConverter.ToUInt16( data, i+nfsamount-2 )
				) {
					// Offset is where the frame starts, not where it ends; callers must add the
					// frame length themselves.
					offset =		i ;
					if ( data[i] == 5 )
						message =	new RequestMessage( data[i+1], (SmpCmdCode) data[i+3], data, i+4, nfsamount-6 ) ;
					else
						message =	ResponseMessage.Interpret( data[i+1], (SmpCmdCode) data[i+3], data, i+4, nfsamount-6 ) ;
					return true ;
				}
			}
			return false ;
		}

		public static bool DeserializeMessage ( byte[] data, out ProtocolMessage message )
		{
			int			offset ;
			return DeserializeMessage( data, 0, data.Length, out offset, out message ) ;
		}

		// Funktionen für globale Konstanten
		public static string FormatVersion ( UInt16 version )
		{
			// Version is stored times 100, e.g. 123 prints as "1.23".
			return String.Format( "{0}.{1:D2}", version / 100, version % 100 ) ;
		}
	}
}
