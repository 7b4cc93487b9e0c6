using System.Runtime.InteropServices;

namespace Selvinex.IO
{
    /// <summary>
    /// Pack = 1 lays fields out with no padding, matching a native structure byte for byte. Field
    /// order, types and fixed sizes are binary layout; changing any of them shifts every later
    /// offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct HilscherProfinetDevice
    {
        public uint StructVersion;
        public ushort DeviceHandle;
        public byte ArType;
        public byte AddressMode;
        public uint Flags;
        /// <summary>
        /// Marshalled as exactly 8 ushorts (16 bytes); an array of any other length fails to
        /// marshal.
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
        /// Fixed 240-character inline buffer; longer names are cut off when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 240)]
        public string NameOfStation;

        public uint IpAddress;
        public uint NetworkMask;
        public uint GatewayAddress;
    }
}
