using System;
using Selvinex.Common;


namespace Selvinex.SMP
{
	// SMP Nachricht
	public class ProtocolMessage
	{

		// Konstanten
		public const byte				MAX_LENGTH = 0xFE ;

		// Eigenschaften
		public byte						Address { get ; private set ; }
		public SmpCmdCode				Command { get ; private set ; }
		public byte[]					Data { get ; private set ; }

		
		// Konstruktor
		protected ProtocolMessage ( byte address, SmpCmdCode command, int length )
		{
			// The limit of 0xFE keeps the serialized length byte, Data.Length+1, from overflowing.
			if ( length < 0 || length > MAX_LENGTH )
				throw new ArgumentOutOfRangeException() ;
			Address =				address ;
			Command =				command ;
			Data =					new byte[length] ;
		}

		// Konstruktor
		protected ProtocolMessage ( byte address, SmpCmdCode command, byte[] data, int offset, int length )
			: this( address, command, length )
		{
			// Copies the bytes, so later changes to the source buffer do not alter the message.
			Buffer.BlockCopy( data, offset, Data, 0, length ) ;
		}

		// Debugging
		public override string		ToString () { return Strings.WordSequence( GetType().Name, Address, Command, BitConverter.ToString( Data ) ) ; }
	}
}
