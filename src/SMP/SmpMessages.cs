/*
 * Defines the two message directions built on ProtocolMessage. A request knows how long the module
 * may need and which replies answer it; a response is turned into the most specific subtype that
 * accepts its bytes. Smp.DeserializeMessage builds a RequestMessage directly for request frames
 * and hands every other frame to ResponseMessage.Interpret. The sockets use Processing to size
 * their waits and CanTrigger to match replies to the pending request.
 */
using System;
using Selvinex.SMP;

namespace Selvinex.SMP
{
	#region Request Container

	/// <summary>
	/// Provides structure and implementation of a request message.
	/// </summary>
	public class RequestMessage : ProtocolMessage
	{
		/// <summary>
		/// Specifies the minimal processing time in ms.
		/// </summary>
		public int Processing
		{
			// Returns extra wait time in ms for slow operations and 0 for all others; the sockets
			// take the larger of this and their own default.
			get
			{
				// Explicitly wait for an operation that may take longer than normal
				if (Command == SmpCmdCode.SET_CONFIG) return 500;
				if (Command == SmpCmdCode.GET_TEMPERATURE) return 200;
				if (Command == SmpCmdCode.CMD_DEFAULT) return 450;
				if (Command == SmpCmdCode.CMD_FLASH_MODE) return 4000;
				// For a hardware test, the first two payload bytes select the test; a
				// CALIB_CURRENT test gets 12000 ms. The length guard keeps ToUInt16 from reading
				// past a shorter payload, which falls through to 0.
				if (Command == SmpCmdCode.CMD_HWTEST && Data.Length >= 2)
					switch ((SmpTestCode)BitConverter.ToUInt16(Data, 0))
					{
						case SmpTestCode.CALIB_CURRENT: return 12000;
						case SmpTestCode.COMMUTATION_TABLE: return 3000;
						case SmpTestCode.FERRULE_RESISTOR: return 8000;
						case SmpTestCode.INDUCTANCE: return 4000;
						case SmpTestCode.TEST_ERASE_EEPROM: return 5000;
						case SmpTestCode.TEST_TEMPERATURE: return 350;
					}
				return 0;
			}
		}

		#region Constructor
		public RequestMessage(byte address, SmpCmdCode command)
			: base(address, command, 0) { }

		public RequestMessage(byte address, SmpCmdCode command, byte[] data, int offset, int length)
			: base(address, command, data, offset, length) { }

		public RequestMessage(byte address, SmpCmdCode command, byte[] data)
			: base(address, command, data, 0, data.Length) { }
		#endregion

		#region Method
		/// <summary>
		/// Indicates if a given response message represents
		/// a reply to this request message.
		/// </summary>
		/// <param name="response">The response message to be checked.</param>
		/// <returns>True if this response matches this request.</returns>
		public bool CanTrigger(ResponseMessage response)
		{
			// A reply from any other address never matches.
			if (Address == response.Address)
			{
				// Requests that may also be answered by an error notification
				if (Command == SmpCmdCode.CMD_FAST_STOP || Command == SmpCmdCode.CMD_HWTEST && Data.Length == 2 && BitConverter.ToUInt16(Data, 0) == 0xffff)
				{
					if (response.Command == SmpCmdCode.CMD_ERROR)
					{
						// The reply must both carry CMD_ERROR and have been interpreted as an
						// ErrorNotification.
						if (response is ErrorNotification)
							return true;
					}
				}
				// Commands echo
				if (Command == response.Command)
					return true;
			}
			// Different address, or neither an accepted error nor the same command.
			return false;
		}
		#endregion	// Method
	}
	#endregion	// Request Container

	#region Response Container


	/// <summary>
	/// Provides structure and implementation of an response message.
	/// </summary>
	public class ResponseMessage : ProtocolMessage
	{
		/// <summary>
		/// Protected, so code outside the class hierarchy obtains responses only through Interpret.
		/// </summary>
		protected ResponseMessage(byte address, SmpCmdCode command, byte[] data, int offset, int length)
			: base(address, command, data, offset, length) { }

		/// <summary>
		/// Interprets a message and returns the most derived message type.
		/// </summary>
		/// <param name="address">Sender address</param>
		/// <param name="command">Message code</param>
		/// <param name="data">Message data</param>
		/// <param name="offset">The message offset</param>
		/// <param name="length">The amount of bytes in use</param>
		/// <returns>Depending on the command, a specific or generic message</returns>
		public static ResponseMessage Interpret(byte address, SmpCmdCode command, byte[] data, int offset, int length)
		{
			ResponseMessage interpretation;
			// The checks run in a fixed order and the first TryCreate that accepts wins; if none
			// accepts, a generic ResponseMessage is returned, so the result is never null.
			if (ErrorNotification.TryCreate(address, command, data, offset, length, out interpretation))
				return interpretation;
			if (ModuleInfo.TryCreate(address, command, data, offset, length, out interpretation))
				return interpretation;
			if (ParameterData.TryCreate(address, command, data, offset, length, out interpretation))
				return interpretation;
			return new ResponseMessage(address, command, data, offset, length);
		}

		/// <summary>
		/// Interprets a message and returns the most derived message type.
		/// </summary>
		/// <param name="address">Sender address</param>
		/// <param name="command">Message code</param>
		/// <param name="data">Message data</param>
		/// <returns>Depending on the command, a specific or generic message</returns>
		public static ResponseMessage Interpret(byte address, SmpCmdCode command, byte[] data)
		{
			// Interprets the whole array as the payload.
			return Interpret(address, command, data, 0, data.Length);
		}
	}
	#endregion	// Response Container
}
