using System;
using System.Collections.Generic;
using Selvinex.Wrapping;
using Selvinex.Common;


namespace Selvinex.IO {
	public class EsdCan : CanPort {
		public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.ESD;
		private const string NET_PREFIX = "Net";

		/// <summary>
		/// Identifier on which the driver reports bus state changes, enabled in OpenCan.
		/// </summary>
		private const uint STATE_EVENT = 0x40000000;

		private const byte RTR_FRAME = 0x10;

		private IntPtr handle;

		#region Properties
		public byte Net { get; private set; }
		#endregion

		#region Constructors
		public EsdCan(byte net, CanPortBaudRate rate) : base(CommunicationPortInterfaceVendor.ESD, NET_PREFIX + net, rate) {
			this.Net = net;
		}
		#endregion

		public static bool TryParse(string s, out EsdCan result) {
			result = null;

			byte net;
			CanPortBaudRate rate;

			string[] words = Strings.GetWords(s);
			if (words.Length == 4 && words[0] == CommunicationPortInterfaceType.CAN.ToString() && words[1] == CommunicationPortInterfaceVendor.ESD.ToString() && words[2].StartsWith(NET_PREFIX) && byte.TryParse(words[2].Substring(NET_PREFIX.Length), out net) && words[3].StartsWith(BAUD_PREFIX) && Enum.TryParse<CanPortBaudRate>(words[3].Substring(BAUD_PREFIX.Length), out rate)) {
				result = new EsdCan(net, rate);
			}

			return result != null;
		}

		#region BasicPort
		protected override void OpenCan() {
			// The baud rate is set after the open; rates not listed throw NotSupportedException.
			Ntcan.Assert(Ntcan.canOpen(Net, 0, 1, 1000, 1000, 0, out handle));
			#region Baudrate
			NtcanBaudrateCode code;
			switch (Rate) {
				case CanPortBaudRate.KBaud50: code = NtcanBaudrateCode.Bit50000; break;
				case CanPortBaudRate.KBaud100: code = NtcanBaudrateCode.Bit100000; break;
				case CanPortBaudRate.KBaud125: code = NtcanBaudrateCode.Bit125000; break;
				case CanPortBaudRate.KBaud250: code = NtcanBaudrateCode.Bit250000; break;
				case CanPortBaudRate.KBaud500: code = NtcanBaudrateCode.Bit500000; break;
				case CanPortBaudRate.KBaud1000: code = NtcanBaudrateCode.Bit1000000; break;
				default: throw new NotSupportedException();
			}
			Ntcan.Assert(Ntcan.canSetBaudrate(handle, code));
			#endregion

			Ntcan.Assert(Ntcan.canIdAdd(handle, STATE_EVENT));
		}

		protected override void ClosePort() {
			Ntcan.Assert(Ntcan.canClose(handle));
		}

		protected override void FlushPort() {
			Ntcan.Assert(Ntcan.canIoctl(handle, NtcanIoctlCode.FlushRxFifo, (byte[])null));
		}
		#endregion


		#region CanPort
		protected override void SendFrame(CanFrame frame) {

			#region Message
			NtcanCanMessage message = new NtcanCanMessage();

			message.Identifier = frame.Identifier;
			// The low bits of Flags carry the DLC; RTR frames set 0x10 and send no data.
			message.Flags = frame.Dlc;

			if (frame is RemoteFrame) message.Flags |= RTR_FRAME;
			else message.Frame = frame.Value;
			#endregion

			int send = 1;
			Ntcan.Assert(Ntcan.canWrite(handle, new[] { message }, ref send, IntPtr.Zero));
		}

		protected override void ReceiveFrame(out CanFrame frame, ref CanPortBusState state) {
			frame = null;

			int rcvd;
			Ntcan.Assert(Ntcan.canIoctl(handle, NtcanIoctlCode.GetRxMsgCount, out rcvd));
			if (rcvd > 0) {
				// Only one message is taken per call even when more are queued.
				rcvd = 1;
				NtcanCanMessage[] message = new NtcanCanMessage[rcvd];
				Ntcan.Assert(Ntcan.canTake(handle, message, ref rcvd));
				if (rcvd > 0) {
					if (message[0].Identifier == STATE_EVENT) {
						// Byte 1 of the event data holds the bus state; other values leave state
						// unchanged and return no frame.
						switch ((message[0].Frame >> 8) & 0xFF) {
							default: return;
							case 0x00: state = CanPortBusState.Active; break;
							case 0x40: state = CanPortBusState.Warning; break;
							case 0x80: state = CanPortBusState.Passive; break;
							case 0xC0: state = CanPortBusState.Off; break;
						}
					}
					else if ((message[0].Flags & RTR_FRAME) == 0) frame = new CanFrame(message[0].Identifier, Math.Min(message[0].Flags & 0xF, 8), message[0].Flags & 0xF, message[0].Frame);
				}
			}
		}

		protected override void AcceptRange(uint first, uint last) {
			// One driver call per identifier, so a wide range is slow; when last is uint.MaxValue
			// the loop never ends.
			for (uint id = first; id <= last; id++) Ntcan.Assert(Ntcan.canIdAdd(handle, id));
		}
		#endregion

		#region Find
		/// <summary>
		/// The scan gets at most three seconds; if it has not finished, an empty array comes back.
		/// </summary>
		public static byte[] Find() {
			EsdCanScan thread = new EsdCanScan();
			thread.Launch();
			thread.Terminate(3000);

			return thread.Result;
		}
		#endregion
	}


	public class EsdCanScan : TaskThread {
		public byte[] Result = new byte[0];


		protected override void ExecuteTask() {
			Result = GetAvailable();
		}

		public static byte[] GetAvailable() {
			List<byte> result = new List<byte>();

			// Nets 0 to 9 are probed; a net counts as available when it can be opened.
			for (byte port = 0; port < 10; port++) {
				IntPtr handle;
				if (Ntcan.canOpen(port, 0, -1, -1, 0, 0, out handle) == NtcanReturnCode.Ok) {
					result.Add(port);
					Ntcan.canClose(handle);
				}
			}

			return result.ToArray();
		}
	}
}
