using System;

using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
	/// <summary>
	/// CAN port driven through the Vcinpl calls; the channel name is "Id" followed by the device
	/// id.
	/// </summary>
	public class IxxatCan : CanPort
	{
		public const CommunicationPortInterfaceVendor INTERFACE_VENDOR	= CommunicationPortInterfaceVendor.IXXAT;

		private const	string	ID_PREFIX	= "Id";

		private IntPtr	device, controller, channel;

		public long Id { get; private set; }

		public IxxatCan(long id, CanPortBaudRate rate)
			:	base(INTERFACE_VENDOR, ID_PREFIX + id, rate)
		{
			Id = id;
		}

		public new static bool TryParse(string s, out IxxatCan result)
		{
			result	= null;
			var words	= Strings.GetWords(s);
			long	id;
			CanPortBaudRate	r;
			if (	words.Length	== 4
			&&		words[0]		== CommunicationPortInterfaceType.CAN.ToString()
			&&		words[1]		== CommunicationPortInterfaceVendor.IXXAT.ToString()
			&&		words[2].StartsWith(ID_PREFIX)
			&&		long.TryParse(words[2].Substring(ID_PREFIX.Length), out id)
			&&		words[3].StartsWith(BAUD_PREFIX)
			&&		Enum.TryParse(words[3].Substring(BAUD_PREFIX.Length), out r))
			{
				result	= new IxxatCan(id, r);
			}
			return	result	!= null;
		}

		protected override void OpenCan()
		{
			// Copied to a local because vciDeviceOpen takes the id by ref.
			var	id	= Id;
			// Steps run in order: device, controller, bit timing, filter, channel, then start. Any
			// failed Assert stops the rest and closes the handles already opened.
			device	= controller	= channel	= IntPtr.Zero;
			try
			{
				Vcinpl.Assert(Vcinpl.vciDeviceOpen(ref id, out device));
				Vcinpl.Assert(Vcinpl.canControlOpen(device, 0, out controller));
				switch (Rate)
				{
					case CanPortBaudRate.KBaud50:
						Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 9, 28));
						break;
					
					case CanPortBaudRate.KBaud100:
						Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 4, 28));
						break;

					case CanPortBaudRate.KBaud125:
						Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 3, 28));
						break;

					case CanPortBaudRate.KBaud250:
						Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 1, 28));
						break;

					case CanPortBaudRate.KBaud500:
						Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 0, 28));
						break;

					case CanPortBaudRate.KBaud1000:
						Vcinpl.Assert(Vcinpl.canControlInitialize(controller, 1, 0, 20));
						break;

					default:
						throw	new NotSupportedException();
				}
				// Applied before the channel opens and the controller starts, so no frames arrive
				// before the filter is in place.
				Vcinpl.Assert(Vcinpl.canControlSetAccFilter(controller, false, 0x80000000, 0xFFFFFFFF));
				Vcinpl.Assert(Vcinpl.canChannelOpen(device, 0, false, out channel));
				Vcinpl.Assert(Vcinpl.canChannelInitialize(channel, 1000, 1, 1, 1));
				Vcinpl.Assert(Vcinpl.canChannelActivate(channel, true));
				Vcinpl.Assert(Vcinpl.canControlStart(controller, true));
			}
			catch
			{
				if (channel != IntPtr.Zero)
				{
					Vcinpl.canChannelClose(channel);
				}
				if (controller != IntPtr.Zero)
				{
					Vcinpl.canControlClose(controller);
				}
				if (device != IntPtr.Zero)
				{
					Vcinpl.vciDeviceClose(device);
				}
				throw;
			}
		}

		protected override void ClosePort()
		{
			// Teardown reverses the open order: stop the controller before releasing the channel,
			// controller and device handles.
			Vcinpl.Assert(Vcinpl.canControlStart(controller, false));
			Vcinpl.Assert(Vcinpl.canChannelActivate(channel, false));
			Vcinpl.Assert(Vcinpl.canChannelClose(channel));
			Vcinpl.Assert(Vcinpl.canControlClose(controller));
			Vcinpl.Assert(Vcinpl.vciDeviceClose(device));
		}

		protected override void FlushPort()
		{
			// Drains the receive queue by peeking until a call fails. ReceiveQueueEmpty is the
			// normal end; any other code is raised.
			VcinplReturnCode r;
			do
			{
				VcinplCanMessage	message;
				r	= Vcinpl.canChannelPeekMessage(channel, out message);
			} while (r == VcinplReturnCode.Success);
			if (r != VcinplReturnCode.ReceiveQueueEmpty)
			{
				Vcinpl.Assert(r);
			}
		}

		protected override void SendFrame(CanFrame frame)
		{
			VcinplCanMessage	message	= new VcinplCanMessage();
			message.Identifier	= frame.Identifier;
			message.Type		= VcinplMessageType.DataFrame;
			message.Flags		= (byte) frame.Dlc;
			// Bit 0x40 marks a remote request. A remote frame carries only its DLC, so no data is
			// copied.
			if (frame is RemoteFrame)
			{
				message.Flags	|= 0x40;
			}
			else
			{
				message.Frame	= frame.Value;
			}
			Vcinpl.Assert(Vcinpl.canChannelSendMessage(channel, 1000, ref message));
		}

		protected override void ReceiveFrame(out CanFrame frame, ref CanPortBusState state)
		{
			frame	= null;
			VcinplCanMessage	message;
			var r	= Vcinpl.canChannelPeekMessage(channel, out message);
			if (r == VcinplReturnCode.Success)
			{
				if (message.Type == VcinplMessageType.DataFrame)
				{
					// The low nibble is the DLC (up to 15), while the data length is capped at
					// MAX_LENGTH, so a DLC of 12 gives 8 bytes with Dlc 12.
					frame	= new CanFrame(message.Identifier, Math.Min(message.Flags & 0x0F, CanFrame.MAX_LENGTH), message.Flags & 0x0F, message.Frame);
				}
				else if (message.Type == VcinplMessageType.StatusFrame)
				{
					// All status bits clear means Active. Otherwise Passive (0x04) is checked
					// before Off (0x08). If neither bit is set, the state is left unchanged.
					if ((message.Frame & 0xFF) == 0)
					{
						state	= CanPortBusState.Active;
					}
					else if ((message.Frame & 0x04) != 0)
					{
						state	= CanPortBusState.Passive;
					}
					else if ((message.Frame & 0x08) != 0)
					{
						state	= CanPortBusState.Off;
					}
				}
			}
			else if (r != VcinplReturnCode.ReceiveQueueEmpty)
			{
				Vcinpl.Assert(r);
			}
		}

		/// <summary>
		/// The mask gathers every bit that differs between first and any id up to last. For
		/// example, 0x100..0x103 gives mask 3, so ids 0x100 through 0x103 pass. An unaligned range
		/// can admit ids outside it. If last &lt;= first, the mask stays 0 and only first is
		/// accepted.
		/// </summary>
		protected override void AcceptRange(uint first, uint last)
		{
			uint	mask	= 0;
			for (var i = first + 1; i <= last; ++i)
			{
				mask	|= first ^ i;
			}
			// The controller is stopped around the filter change and then restarted.
			Vcinpl.Assert(Vcinpl.canControlStart(controller, false));
			// Id and mask are shifted by one bit. The |1 makes the lowest bit of the filter always
			// compared.
			Vcinpl.Assert(Vcinpl.canControlAddFilterIds(controller, false, first << 1, ~(mask << 1) | 1));
			Vcinpl.Assert(Vcinpl.canControlStart(controller, true));
		}

		/// <summary>
		/// Runs a scan and waits up to 3000 ms for it to finish before reading the result.
		/// </summary>
		public static long[] Find()
		{
			var	t	= new IxxatCanScan();
			t.Launch();
			t.Terminate(3000);
			return	t.Result;
		}
	}
}
