/*
 * Drives a CAN bus on one device through the Pcanbasic wrapper, with the device name as channel.
 * Opening maps the port's baud rate to a bitrate code, initializes the device and sets its message
 * filter parameter. Sending builds a library message from a CanFrame, and receiving turns the
 * library's return code into either a frame or a new bus state. Return codes are passed to
 * Pcanbasic.Assert.
 */
using Selvinex.Common;
using Selvinex.Wrapping;
using System;

namespace Selvinex.IO
{
    public class PeakCan : CanPort
    {
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.PEAK;


        public PcanbasicCanDevice Device { get; private set; }


        public PeakCan(PcanbasicCanDevice device, CanPortBaudRate rate)
            : base(
                  CommunicationPortInterfaceVendor.PEAK,
                  device.ToString(),
                  rate)
        {
            Device = device;
        }

        /// <summary>
        /// Accepts exactly four words: "CAN", "PEAK", a PcanbasicCanDevice name or number, and "@"
        /// followed by a CanPortBaudRate.
        /// </summary>
        public static bool TryParse(string s, out PeakCan result)
        {
            result = null;
            string[] words = Strings.GetWords(s);
            if (words.Length == 4)
            {
                PcanbasicCanDevice device;
                CanPortBaudRate rate;
                if (words[0] == CommunicationPortInterfaceType.CAN.ToString())
                {
                    if (words[1] == CommunicationPortInterfaceVendor.PEAK.ToString() &&
                        Enum.TryParse(words[2], out device) &&
                        words[3].StartsWith(BAUD_PREFIX) &&
                            Enum.TryParse(words[3].Substring(BAUD_PREFIX.Length), out rate))
                    {
                        result = new PeakCan(
                            device: device,
                            rate:   rate);
                    }
                }
            }
            return result != null;
        }


        /// <summary>
        /// Only the six listed rates are mapped; any other Rate throws NotSupportedException before
        /// the device is initialized.
        /// </summary>
        protected sealed override void OpenCan()
        {
            PcanbasicBitrateCode rate;
            switch (Rate)
            {
                case CanPortBaudRate.KBaud50: rate = PcanbasicBitrateCode.Bit50000; break;
                case CanPortBaudRate.KBaud100: rate = PcanbasicBitrateCode.Bit100000; break;
                case CanPortBaudRate.KBaud125: rate = PcanbasicBitrateCode.Bit125000; break;
                case CanPortBaudRate.KBaud250: rate = PcanbasicBitrateCode.Bit250000; break;
                case CanPortBaudRate.KBaud500: rate = PcanbasicBitrateCode.Bit500000; break;
                case CanPortBaudRate.KBaud1000: rate = PcanbasicBitrateCode.Bit1000000; break;
                default:
                    throw new NotSupportedException();
            }
            Pcanbasic.Assert(
                Pcanbasic.CAN_Initialize(Device, rate, 0, 0, 0));

            uint filter = 0;
            Pcanbasic.Assert(
                Pcanbasic.CAN_SetValue(Device, PcanbasicParameterType.MessageFilter, ref filter, sizeof(uint)));
        }

        protected sealed override void ClosePort()
        {
            Pcanbasic.Assert(
                Pcanbasic.CAN_Uninitialize(Device));
        }

        protected sealed override void FlushPort()
        {
            Pcanbasic.Assert(
                Pcanbasic.CAN_Reset(Device));
        }

        /// <summary>
        /// An empty data array sends a remote request frame that carries only the identifier and
        /// Dlc as its length. Any other frame is sent as a standard frame carrying frame.Value.
        /// </summary>
        protected sealed override void SendFrame(CanFrame frame)
        {
            PcanbasicCanMessage message = new PcanbasicCanMessage()
            {
                Identifier = frame.Identifier,
                Length = (byte)frame.Dlc
            };
            if (frame.Data.Length == 0)
            {
                message.Type = (PcanbasicMessageType.Rtr);
            }
            else
            {
                message.Type = PcanbasicMessageType.Standard;
                message.Frame = frame.Value;
            }

            Pcanbasic.Assert(
                Pcanbasic.CAN_Write(Device, ref message));
        }

        /// <summary>
        /// frame stays null unless a message was read. state changes only on the bus-load and
        /// bus-off codes or on recovery, so the caller's value carries over between calls. An empty
        /// queue moves the state back to Active only from Warning, and only when CAN_GetStatus
        /// reports no error; Passive and Off are never cleared here. Any other code goes to
        /// Pcanbasic.Assert.
        /// </summary>
        protected sealed override void ReceiveFrame(out CanFrame frame, ref CanPortBusState state)
        {
            frame = null;

            PcanbasicReturnCode code = Pcanbasic.CAN_Read(Device, out PcanbasicCanMessage message, out PcanbasicCanTimestamp timestamp);
            if (code == PcanbasicReturnCode.Ok)
            {
                // The reported length is clamped twice, to 8 and to 15, so a length of 12 passes 8
                // and 12 as the two arguments.
                frame = new CanFrame(message.Identifier, Math.Min((int)message.Length, 8), Math.Min((int)message.Length, 15), message.Frame);
            }
            else if (code == PcanbasicReturnCode.ReceiveQueueEmpty)
            {
                if (state == CanPortBusState.Warning && Pcanbasic.CAN_GetStatus(Device) == PcanbasicReturnCode.Ok)
                    state = CanPortBusState.Active;
            }
            else if (code == PcanbasicReturnCode.BusLoadLight)
            {
                state = CanPortBusState.Warning;
            }
            else if (code == PcanbasicReturnCode.BusLoadHeavy)
            {
                state = CanPortBusState.Passive;
            }
            else if (code == PcanbasicReturnCode.BusOff)
            {
                state = CanPortBusState.Off;
            }
            else
            {
                Pcanbasic.Assert(code);
            }
        }

        protected sealed override void AcceptRange(uint first, uint last)
        {
            Pcanbasic.Assert(
                Pcanbasic.CAN_FilterMessages(Device, first, last, 0));
        }


        /// <summary>
        /// Runs PeakCanScan on its own thread; if the scan never stores a list, the initial empty
        /// array is returned.
        /// </summary>
        public static PcanbasicCanDevice[] Find()
        {
            PeakCanScan peakCanScan = new PeakCanScan();

            peakCanScan.Launch();
            peakCanScan.Terminate(3000);

            return peakCanScan.Result;
        }
    }
}
