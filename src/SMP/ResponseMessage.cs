namespace Selvinex.SMP
{
	// Antwort vom Slave
	public class ResponseMessage : ProtocolMessage
	{

		// Konstruktor (protected)
		protected ResponseMessage ( byte address, SmpCmdCode command, byte[] data, int offset, int length )
			: base( address, command, data, offset, length ) { }


		// statische Bildung
		public static ResponseMessage Interpret ( byte address, SmpCmdCode command, byte[] data, int offset, int length )
		{
			ResponseMessage		response ;
			// Order matters: the first factory that accepts wins, and a plain ResponseMessage is
			// the fallback, so this never returns null.
			if ( !ErrorNotification	.TryCreate( address, command, data, offset, length, out response ) )
			if ( !ModuleInfo		.TryCreate( address, command, data, offset, length, out response ) )
			if ( !ParameterData		.TryCreate( address, command, data, offset, length, out response ) )
				response =			new ResponseMessage( address, command, data, offset, length ) ;
			return response ;
		}

		public static ResponseMessage Interpret ( byte address, SmpCmdCode command, byte[] data )
		{
			return Interpret( address, command, data, 0, data.Length ) ;
		}
	}
}
