using System;
using Selvinex.Common;

namespace Selvinex.SMP
{
	// Antwort auf Parameter-Anfragen
	public class ParameterData : ResponseMessage
	{
		// Eigenschaften
		public SmpAdiParamCode			Code { get { return (SmpAdiParamCode) BitConverter.ToUInt16( Data, 0 ) ; } }
		/// <summary>
		/// Layout: two-byte code, type byte at 2, then either a fixed-size value or a length byte
		/// at 3 followed by that many bytes.
		/// </summary>
		public SmpDataType				Type { get { return (SmpDataType) Data[2] ; } }
		public byte[]					Value { get {
			int			size ;
			// Reads Data directly; only meaningful for instances built through TryCreate, which
			// checks the size.
			return				HasConstantValueSize( Type, out size ) ? Bytes.Extract( Data, 3, size ) : Bytes.Extract( Data, 4, Data[3] ) ;
		} }


		// statische Bildung
		private ParameterData ( byte address, SmpCmdCode command, byte[] data, int offset, int length ) : base( address, command, data, offset, length ) { }


		// Debugging
		public override string		ToString () { return Strings.WordSequence( GetType().Name, Address, Code, Type, BitConverter.ToString( Value ) ) ; }


		// Erzeugung
		public static bool TryCreate ( byte address, SmpCmdCode command, byte[] data, int offset, int length, out ResponseMessage response )
		{
			response =				null ;
			if ( command == SmpCmdCode.GET_CONFIG_EXT		// für diesen Befehlscode möglich,
				&& length >= 4								// Format immer gleich
			) {
				var		parameterData =		new ParameterData( address, command, data, offset, length ) ;
				int		size ;
				// For variable types the size includes the length byte, e.g. length byte 5 gives
				// 6.
				if ( !HasConstantValueSize( parameterData.Type, out size ) )
					size =			data[offset+3] + 1 ;
				// The value must fill the message exactly after code and type; otherwise it falls
				// back to a generic response.
				if ( size == length-3 )
					response =		parameterData ;
			}
			return response != null ;
		}

		// statisch
		public static bool HasConstantValueSize ( SmpDataType type, out int size )
		{
			// Zero means the type carries its own length byte in the message.
			size =					0 ;
			switch ( type ) {
				case SmpDataType.DT_UINT8:
				case SmpDataType.DT_INT8:
				case SmpDataType.DT_BOOL:
				size =				1 ;
				break ;
				case SmpDataType.DT_UINT16:
				case SmpDataType.DT_INT16:
				case SmpDataType.DT_ENUM:
				size =				2 ;
				break ;
				case SmpDataType.DT_UINT32:
				case SmpDataType.DT_INT32:
				case SmpDataType.DT_FLOAT:
				size =				4 ;
				break ;
				case SmpDataType.DT_UINT64:
				case SmpDataType.DT_INT64:
				case SmpDataType.DT_DOUBLE:
				size =				8 ;
				break ;
			}
			return size > 0 ;
		}
	}
}
