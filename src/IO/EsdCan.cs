/*
 * CAN port on the ESD NTCAN driver, addressed by a net number. OpenCan opens a handle, sets the
 * baud code and registers the bus-status identifier; the other hooks reuse that handle. Every
 * driver return code goes through Ntcan.Assert. Received messages are polled one at a time and
 * either update the bus state or become a CanFrame.
 */
using System;
using System.Xml.Serialization;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
	public class EsdCan : CanPort
	{
		#region Interne Felder

		public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.ESD;
		private const string NET_PREFIX = "Net";
		/// <summary>
		/// Identifier registered in OpenCan so that the driver delivers bus status messages;
		/// ReceiveFrame recognises those messages by it.
		/// </summary>
		private const uint STATE_EVENT = 1 << 30;
		/// <summary>
		/// Flag bit in the message flags that marks a remote request frame.
		/// </summary>
		private const byte RTR_FRAME = 1 << 4;
		private IntPtr handle;

		#endregion

		#region Öffentliche Felder

		public byte Net { get; private set; }

		#endregion

		#region Öffentliche Methoden

		///<inheritdoc/>
		public EsdCan (byte net, CanPortBaudRate rate)
		: base(INTERFACE_VENDOR, NET_PREFIX + net, rate)
		{
			Net = net;
		}

		/// <summary>
		/// Ließt eine ESD Schnittstelle sowie Baudrate aus einer Zeichenkette aus.
		/// </summary>
		public static bool TryParse (string s, out EsdCan result)
		{
			result = null;
			var segments = Strings.GetWords(s);
			// Needs exactly four words: type CAN, vendor ESD, a net word such as "Net2" that gives
			// net 2, and the "@" baud segment. A net above 255 fails byte.TryParse.
			if (segments.Length == 4)
				if (segments[0] == CommunicationPortInterfaceType.CAN.ToString() &&
				segments[1] == INTERFACE_VENDOR.ToString() &&
				segments[2].StartsWith(NET_PREFIX) && byte.TryParse(segments[2].Substring(NET_PREFIX.Length), out byte net) &&
				segments[3].StartsWith(BAUD_PREFIX) && Enum.TryParse<CanPortBaudRate>(segments[3].Substring(BAUD_PREFIX.Length), out CanPortBaudRate rate))
					result = new EsdCan(net, rate);
			return result != null;
		}

		///<inheritdoc/>
		protected override void OpenCan ()
		{
			Ntcan.Assert(Ntcan.canOpen(Net, 0, 1, 1000, 1000, 0, out handle));
			NtcanBaudrateCode code;
			switch (Rate)
			{
				case CanPortBaudRate.KBaud50 :
					code = NtcanBaudrateCode.Bit50000;
					break;
				case CanPortBaudRate.KBaud100 :
					code = NtcanBaudrateCode.Bit100000;
					break;
				case CanPortBaudRate.KBaud125 :
					code = NtcanBaudrateCode.Bit125000;
					break;
				case CanPortBaudRate.KBaud250 :
					code = NtcanBaudrateCode.Bit250000;
					break;
				case CanPortBaudRate.KBaud500 :
					code = NtcanBaudrateCode.Bit500000;
					break;
				case CanPortBaudRate.KBaud1000 :
					code = NtcanBaudrateCode.Bit1000000;
					break;
				default :
					// Rates outside these six cases throw here, and Open wraps the exception into
					// a CommunicationPortError.
					throw new NotSupportedException ();
			}
			Ntcan.Assert(Ntcan.canSetBaudrate(handle, code));
			Ntcan.Assert(Ntcan.canIdAdd(handle, STATE_EVENT)); // Busstatusnachrichten
		}

		///<inheritdoc/>
		protected override void ClosePort ()
		{
			Ntcan.Assert(Ntcan.canClose(handle));
		}

		///<inheritdoc/>
		protected override void FlushPort ()
		{
			Ntcan.Assert(Ntcan.canIoctl(handle, NtcanIoctlCode.FlushRxFifo, null));
		}

		///<inheritdoc/>
		protected override void SendFrame (CanFrame frame)
		{
			// The low flag bits carry the data length code; the payload is set only for frames
			// that have data.
			NtcanCanMessage message = new NtcanCanMessage()
			{
				Identifier = frame.Identifier,
				Flags = frame.Dlc,
			};
			// A frame without data is sent as a remote request that keeps its DLC.
			if (frame.Data.Length == 0)
				message.Flags |= RTR_FRAME;
			else
				message.Frame = frame.Value;
			int count = 1;
			Ntcan.Assert(Ntcan.canWrite(handle, new NtcanCanMessage[] { message }, ref count, IntPtr.Zero));
		}

		///<inheritdoc/>
		protected override void ReceiveFrame (out CanFrame frame, ref CanPortBusState state)
		{
			frame = null;
			// The receive count is checked first, so the call returns at once with a null frame
			// when nothing is waiting.
			Ntcan.Assert(Ntcan.canIoctl(handle, NtcanIoctlCode.GetRxMsgCount, out int count));
			if (count > 0)
			{
				// Only one message is taken per call.
				count = 1;
				NtcanCanMessage [] messages = new NtcanCanMessage[count];
				Ntcan.Assert(Ntcan.canTake(handle, messages, ref count));
				if (count > 0)
				{
					if (messages[0].Identifier == STATE_EVENT)
						switch (messages[0].Frame >> 8 & 0xFF)
						{
							case 0x00 : state = CanPortBusState.Active;
								break;
							case 0x40 : state = CanPortBusState.Warning;
								break;
							case 0x80 : state = CanPortBusState.Passive;
								break;
							case 0xC0 : state = CanPortBusState.Off;
								break;
						}
					else if ((messages[0].Flags & RTR_FRAME) == 0)
					{
						// Remote request frames are dropped. The data length is capped at 8 while
						// the raw DLC is kept, so a DLC of 12 gives 8 bytes and DLC 12.
						frame = new CanFrame(messages[0].Identifier, Math.Min(messages[0].Flags & 0xF, 8),
							messages[0].Flags & 0xF, messages[0].Frame);
					}
				}
			}
		}

		///<inheritdoc/>
		protected override void AcceptRange (uint first, uint last)
		{
			// Adds every identifier of the inclusive range with one driver call each; identifiers
			// that were already accepted stay accepted.
			for (uint id = first; id <= last; id++)
				Ntcan.Assert(Ntcan.canIdAdd(handle, id));
		}

		/// <summary>
		/// Sucht nach verfügbaren Netzwerken.
		/// </summary>
		/// <returns>Array mit verfügbaren Netzen.</returns>
		public static byte [] Find ()
		{
			// Returns whatever Result holds after Terminate(3000); it starts as an empty array.
			var action = new EsdCanScan();
			action.Launch();
			action.Terminate(3000);
			return action.Result;
		}

		#endregion
	}
}
