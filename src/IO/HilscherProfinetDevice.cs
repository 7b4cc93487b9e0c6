/*
 * Mirrors a native PROFINET device record byte for byte: fields are marshalled in declaration
 * order with no padding between them. The station name takes a fixed 240-byte ANSI buffer whose
 * last place holds the terminator, so at most 239 characters survive marshalling.
 */
using System.Runtime.InteropServices;

namespace Selvinex.IO
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct HilscherProfinetDevice
    {
        public uint StructVersion;
        public ushort DeviceHandle;
        public byte ArType;
        public byte AddressMode;
        public uint Flags;

        /// <summary>
        /// Marshalled inline as exactly eight 16-bit words; an array of any other length does not
        /// match this fixed slot.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] Uuid;

        public uint ArProperties;
        public ushort VendorId;
        public ushort DeviceId;
        public ushort InstanceId;
        public ushort MaxAlarmDataLength;
        public ushort RtaTimeoutFact;
        public ushort RtaRetries;

        /// <summary>
        /// Maximum stringlength 240 byte (NVPROFINETDEVICE_MAX_NAME_OF_STATION).
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 240)]
        public string NameOfStation;

        public uint IpAddress;
        public uint NetworkMask;
        public uint GatewayAddress;
    }
}
