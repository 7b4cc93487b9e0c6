using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    public class SoftingCan : IO.CanPort
    {
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Softing;
        private uint handle;
        private Selvinex.Wrapping.Canl2InitializationSettings settings;
        private List<ulong> filter;

        public SoftingCan(string channel, CanPortBaudRate rate)
            : base(CommunicationPortInterfaceVendor.Softing, channel, rate)
        {
            // Bit timing per baud rate; each step halves the prescaler as the rate doubles. An
            // unlisted rate leaves the defaults of a new settings object in place.
            settings = new Canl2InitializationSettings();
            
            switch (Rate)
            {
                case CanPortBaudRate.KBaud50:
                    {
                        settings.Prescaler = 8;
                        settings.Sjw = 4;
                        settings.Tseg1 = 11;
                        settings.Tseg2 = 8;
                        break;
                    }
                case CanPortBaudRate.KBaud100:
                    {
                        settings.Prescaler = 4;
                        settings.Sjw = 4;
                        settings.Tseg1 = 11;
                        settings.Tseg2 = 8;
                        break;
                    }
                case CanPortBaudRate.KBaud125:
                    {
                        settings.Prescaler = 4;
                        settings.Sjw = 1;
                        settings.Tseg1 = 8;
                        settings.Tseg2 = 7;
                        break;
                    }
                case CanPortBaudRate.KBaud250:
                    {
                        settings.Prescaler = 2;
                        settings.Sjw = 1;
                        settings.Tseg1 = 8;
                        settings.Tseg2 = 7;
                        break;
                    }
                case CanPortBaudRate.KBaud500:
                    {
                        settings.Prescaler = 1;
                        settings.Sjw = 1;
                        settings.Tseg1 = 8;
                        settings.Tseg2 = 7;
                        break;
                    }
                case CanPortBaudRate.KBaud1000:
                    {
                        settings.Prescaler = 1;
                        settings.Sjw = 1;
                        settings.Tseg1 = 4;
                        settings.Tseg2 = 3;
                        break;
                    }
            }

            // Acceptance codes and masks are left at -1 until OpenCan or AcceptRange sets them.
            settings.ControlRegister = 251;
            settings.EventHandle = -1;
            filter = new List<ulong>();
        }

        public static bool TryParse(string s, out SoftingCan result)
        {
            result = null;
            CanPortBaudRate rate;

            var tokens = Strings.GetWords(s);
            // Expects four words, for example "CAN Softing <channel> @KBaud500"; the rate after
            // "@" must be a CanPortBaudRate name.
            if (tokens.Length == 4 &&
                tokens[0] == CommunicationPortInterfaceType.CAN.ToString() &&
                tokens[1] == CommunicationPortInterfaceVendor.Softing.ToString() &&
                tokens[3].StartsWith(BAUD_PREFIX) &&
                Enum.TryParse<CanPortBaudRate>(tokens[3].Substring(BAUD_PREFIX.Length), out rate))
                result = new SoftingCan(tokens[2], rate);

            return (result != null);
        }

        protected override void OpenCan()
        {
            // Initializes the Softing CAN driver on the configured channel
            var bytes = System.Text.Encoding.ASCII.GetBytes(Channel);
            // The driver takes the channel name as a fixed 80-byte buffer; zero padding terminates
            // it, and longer names are cut off.
            Array.Resize<byte>(ref bytes, 80);
            Canl2.Assert(Canl2.INIL2_initialize_channel(out handle, bytes));

            // Initializes the CAN network in fifo mode
            settings.AccCodeStd = settings.AccMaskStd = settings.AccCodeExt = settings.AccMaskExt = -1;
            Canl2.Assert(Canl2.CANL2_initialize_fifo_mode(handle, settings));
            // Reopening discards earlier ranges, matching the accept-all settings just applied.
            filter.Clear();
        }

        protected override void ClosePort()
        {
            // Terminates the Softing CAN driver on the configured channel
            Canl2.Assert(Canl2.INIL2_close_channel(handle));
        }

        protected override void FlushPort()
        {
            // Resets the receive buffers
            Canl2.Assert(Canl2.CANL2_reset_rcv_fifo(handle));
        }

        protected override void SendFrame(CanFrame frame)
        {
            // Sends a CAN message
            if (frame is RemoteFrame)
                Canl2.Assert(Canl2.CANL2_send_remote(handle, frame.Identifier, frame.Identifier <= 2047u ? 0 : 1, frame.Dlc));
            else Canl2.Assert(Canl2.CANL2_send_data(handle, frame.Identifier, frame.Identifier <= 2047u ? 0 : 1, frame.Dlc, frame.Data));
        }

        protected override void ReceiveFrame(out CanFrame frame, ref CanPortBusState state)
        {
            frame = null;
            // Receives CAN messages
            Canl2ReturnCode count;
            // Assert runs on the level count as well, so a failing return code is raised before
            // any message is read.
            Canl2.Assert(count = Canl2.CANL2_read_rcv_fifo_level(handle));
            if (count > 0)
            {
                Canl2CanMessage message = new Canl2CanMessage();
                // At most one data frame is returned per call; bus status messages are consumed
                // and the loop goes on until a data frame or the reported level is reached.
                ushort level = (ushort)count;
                for (ushort i = 0; i < level; i++)
                {
                    Canl2.Assert(count = Canl2.CANL2_read_ac(handle, message));

                    switch (count)
                    {
                        case Canl2ReturnCode.DataIsAvailable:
                            {
                                // Only the low four bits carry the DLC; the payload length is
                                // capped at 8 while the raw DLC (up to 15) is kept separately.
                                frame = new CanFrame(message.Identifier, Math.Min(message.DataLength & 0x0f, 8), message.DataLength & 0x0f, message.Frame);
                                return;
                            }
                        case Canl2ReturnCode.BusStatus:
                            {
                                switch (message.BusState)
                                {
                                    case 0: state = CanPortBusState.Active; break;
                                    case 1: state = CanPortBusState.Passive; break;
                                    case 2: state = CanPortBusState.Off; break;
                                }
                                break;
                            }
                    }
                }
            }
        }

        protected override void AcceptRange(uint first, uint last)
        {
            // Each range is packed as first in the high 32 bits and last in the low 32 bits.
            // Ranges accumulate, so the filter widens with every call until reopened.
            filter.Add(((ulong)first << 32) | last);

            // reference is the largest "last" of all ranges, used as the reference identifier.
            uint reference = 0x00;
            foreach (var value in filter)
            {
                var upper = (uint)value;
                if (reference < upper)
                    reference = upper;
            }

            uint mask = 0;
            // Collects every bit that differs from the reference across all accepted IDs;
            // inverting gives the bits that must match. Example: ranges 0x100-0x103 give reference
            // 0x103, differing bits 0x3, mask ~0x3. The loop walks every ID, so very wide ranges
            // are slow.
            foreach (var value in filter)
            {
                for (uint i = (uint)(value >> 32); i <= (uint)value; i++)
                    mask |= reference ^ i;
            }
            mask = ~mask;


            // A reference within 11 bits selects the standard filter and blocks extended frames;
            // otherwise the reverse.
            if (reference <= 2047u)
            {
                settings.AccCodeStd = (int)(reference & mask & 2047u);
                settings.AccMaskStd = (int)(mask & 2047u);
                settings.AccCodeExt = settings.AccMaskExt = -1;
            }
            else
            {
                settings.AccCodeStd = settings.AccMaskStd = -1;
                settings.AccCodeExt = (int)(reference & mask);
                settings.AccMaskExt = (int)mask;
            }

            // The controller has to be reinitialized before the new acceptance settings take
            // effect.
            Canl2.Assert(Canl2.CANL2_reinitialize(handle));
            Canl2.Assert(Canl2.CANL2_initialize_fifo_mode(handle, settings));
        }

        public static string[] Find()
        {
            var s = new SoftingCanScan();
            s.Launch();
            // The scan thread gets up to 3000 ms; if it has not finished, Result stays the empty
            // array it started with.
            s.Terminate(3000);
            return s.Result;
        }
    }
}
