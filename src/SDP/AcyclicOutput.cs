using System;
using Selvinex.Common;
using Selvinex.SMP;


namespace Selvinex.SDP
{
	// Azyklischer Send
	public class AcyclicOutput
	{
		// Eigenschaften
		public SmpDataType				Type { get ; private set ; }
		public float					Value { get ; private set ; }
		public byte[]					Data { get ; private set ; }

		/// <summary>
		/// Numeric outputs are the ones built without a byte array; passing null data also makes an
		/// instance numeric.
		/// </summary>
		public bool						IsNumeric { get { return Data == null ; } }
		
		
		// Konstruktor für numerische Datentypen
		public AcyclicOutput ( SmpDataType type, float value )
		{
			Type =					type ;
			Value =					value ;
		}

		// Konstruktor für DT_STRING und DT_BINARY
		public AcyclicOutput ( SmpDataType type, byte[] data )
		{
			Type =					type ;
			Data =					data ;
		}

		// DebugPrint
		public override string		ToString () { return Strings.WordSequence( Type, IsNumeric ? Value.ToString() : BitConverter.ToString( Data ) ) ; }

		// Umwandlung in Byte-Array
		public byte[]				ToBytes ()
		{
			// Numeric values are always sent as a four-byte float, whatever Type says.
			if ( IsNumeric ) {
				byte[]				bytes =
									Bytes.Combine(	new byte[]{ (byte) Type, 4 },
													BitConverter.GetBytes( Value )
									) ;
				// Big Endian
				Array.Reverse( bytes, 2, 4 ) ;
				// Layout: type, length, value bytes; data longer than 255 bytes would truncate the
				// length byte.
				return bytes ;
			}
			else
				return Bytes.Combine(	new byte[]{ (byte) Type, (byte) Data.Length },
										Data
				) ;
		}
	}
}
