using System;
using System.Collections.Generic;
using System.Linq;

using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    /// <summary>
    /// Port-class to access PEAK-CAN adapters.
    /// </summary>
    public class PeakCan : CanPort
    {
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.PEAK;

        /// <summary>
        /// CAN-device to be accessed by the port object.
        /// </summary>
        public PcanbasicCanDevice Device { get; private set; }

        /// <param name="device">PCAN-adapter device to be used for CAN-communication.</param>
        /// <param name="rate">BAUD-rate to be used for CAN-communication.</param>
        public PeakCan(PcanbasicCanDevice device, CanPortBaudRate rate)
        : base(INTERFACE_VENDOR, device.ToString(), rate)
        {
            Device = device;
        }

        /// <summary>
        /// Parses a string into a port object.
        /// </summary>
        /// <param name="s">String that is assumed to contain a port's name.</param>
        /// <param name="result">Resulting port-object.</param>
        public new static bool TryParse(string s, out PeakCan result)
        {
            result = null;
            PcanbasicCanDevice device;
            CanPortBaudRate rate;
            string[] words = Strings.GetWords(s);

            // Expects exactly four words, such as type, vendor, device and "@" followed by the
            // rate, each matching the enum names.
            if (words.Length == 4
            && words[0] == CommunicationPortInterfaceType.CAN.ToString()
            && words[1] == CommunicationPortInterfaceVendor.PEAK.ToString()
            && Enum.TryParse<PcanbasicCanDevice>(words[2], out device)
            && words[3].StartsWith("@")
            && Enum.TryParse<CanPortBaudRate>(words[3].Substring("@".Length), out rate))
            {
                result = new PeakCan(device, rate);
            }
            
            return result != null;
        }

        protected override void OpenCan()
        {
            PcanbasicBitrateCode bitrate;

            // Only the listed baud rates map to a PCAN bitrate; any other rate throws before the
            // adapter is touched.
            switch (Rate)
            {
                case CanPortBaudRate.KBaud50: bitrate = PcanbasicBitrateCode.Bit50000; break;
                case CanPortBaudRate.KBaud100: bitrate = PcanbasicBitrateCode.Bit100000; break;
                case CanPortBaudRate.KBaud125: bitrate = PcanbasicBitrateCode.Bit125000; break;
                case CanPortBaudRate.KBaud250: bitrate = PcanbasicBitrateCode.Bit250000; break;
                case CanPortBaudRate.KBaud500: bitrate = PcanbasicBitrateCode.Bit500000; break;
                case CanPortBaudRate.KBaud1000: bitrate = PcanbasicBitrateCode.Bit1000000; break;
                default: throw new NotSupportedException();
            }

            Pcanbasic.Assert(Pcanbasic.CAN_Initialize(Device, bitrate, 0, 0, 0));

            uint truncation = 0;
            // Sets the message filter to 0 before the accepted ranges are configured, which
            // AcceptRange then does.
            Pcanbasic.Assert(Pcanbasic.CAN_SetValue(Device, PcanbasicParameterType.MessageFilter, ref truncation, 4));
        }

        protected override void ClosePort()
        {
            Pcanbasic.Assert(Pcanbasic.CAN_Uninitialize(Device));
        }

        protected override void FlushPort()
        {
            Pcanbasic.Assert(Pcanbasic.CAN_Reset(Device));
        }

        protected override void SendFrame(CanFrame frame)
        {
            PcanbasicCanMessage message = new PcanbasicCanMessage();

            message.Identifier = frame.Identifier;
            message.Length = frame.Dlc;

            if (frame is RemoteFrame)
            {
                message.Type = PcanbasicMessageType.Rtr;
            }
            else
            {
                message.Type = PcanbasicMessageType.Standard;
                message.Frame = frame.Value;
            }

            Pcanbasic.Assert(Pcanbasic.CAN_Write(Device, ref message));
        }

        protected override void ReceiveFrame(out CanFrame frame, ref CanPortBusState state)
        {
            frame = null;

            PcanbasicCanMessage message;
            PcanbasicCanTimestamp timestamp;

            PcanbasicReturnCode status = Pcanbasic.CAN_Read(Device, out message, out timestamp);

            if (status == PcanbasicReturnCode.Ok)
                frame = new CanFrame(message.Identifier, Math.Min(message.Length, (byte)0x8), Math.Min(message.Length, (byte)0xF), message.Frame);

            else if (status == PcanbasicReturnCode.ReceiveQueueEmpty)
            {
                // Leaves the warning state only after an empty queue and a clean status query
                // together confirm the bus has recovered.
                if (state == CanPortBusState.Warning && Pcanbasic.CAN_GetStatus(Device) == PcanbasicReturnCode.Ok)
                    state = CanPortBusState.Active;
            }

            else if (status == PcanbasicReturnCode.BusLoadLight)
                state = CanPortBusState.Warning;

            else if (status == PcanbasicReturnCode.BusLoadHeavy)
                state = CanPortBusState.Passive;

            else if (status == PcanbasicReturnCode.BusOff)
                state = CanPortBusState.Off;

            else Pcanbasic.Assert(status);
        }

        protected override void AcceptRange(UInt32 first, UInt32 last)
        {
            Pcanbasic.Assert(Pcanbasic.CAN_FilterMessages(Device, first, last, 0));
        }

        /// <summary>
        /// Determines all permanently connected PCAN-adapters.
        /// </summary>
        public static PcanbasicCanDevice[] Find()
        {
            PeakCanScan scan = new PeakCanScan();

            scan.Launch();
            // Waits at most three seconds. If the scan has not finished, the empty initial result
            // may be returned.
            scan.Terminate(3000);
            return scan.Result;
        }
    }

    /// <summary>
    /// Class for asynchronous enumeration of PCAN-adaptors.
    /// </summary>
    public class PeakCanScan : TaskThread
    {
        /// <summary>
        /// Result of last scan.
        /// </summary>
        public PcanbasicCanDevice[] Result = new PcanbasicCanDevice[0];

        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }

        /// <summary>
        /// Determines all PCAN-adaptors.
        /// </summary>
        public static PcanbasicCanDevice[] GetAvailable()
        {
            List<PcanbasicCanDevice> ports = new List<PcanbasicCanDevice>();
            UInt32 condition;

            // Every known device handle is probed, and only those reporting a nonzero condition
            // are listed.
            foreach (PcanbasicCanDevice device in Enum.GetValues(typeof(PcanbasicCanDevice)))
                if (Pcanbasic.CAN_GetValue(device, PcanbasicParameterType.DeviceCondition, out condition, 4) == PcanbasicReturnCode.Ok && condition != 0)
                    ports.Add(device);

            return ports.ToArray();
        }
    }
}
