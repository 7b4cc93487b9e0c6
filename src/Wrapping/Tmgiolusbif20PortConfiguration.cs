/*
 * Port configuration record of 31 bytes. Five mode and setting bytes come first, then FunctionId,
 * InspectionLevel, VendorId, DeviceId, SerialNumber and the two length codes. Every multi-byte
 * value is held as a byte array, so no padding appears.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    /// <summary>
    /// Under the length encoding in the remarks, read the fields as value &amp; 1, (value &gt;&gt;
    /// 1) &amp; 0x1F and value &gt;&gt; 6. For 0x42, bit 0 is clear, bits 1 to 5 give 1 and bits 6
    /// to 7 give 1, so the size is a fixed 1 byte. For 0x47, bit 0 is set and bits 1 to 5 give 3,
    /// so the variable size is 3 + 1 = 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Tmgiolusbif20PortConfiguration
    {
        /// <summary>
        /// Port configuration.
        /// </summary>
        public byte PortModeDetails;
        /// <summary>
        /// Desired communication mode.
        /// </summary>
        public byte TargetMode;
        /// <summary>
        /// Protocol revision of mapped IODD.
        /// </summary>
        public byte ConfiguredRevision;
        /// <summary>
        /// Data storage configuration.
        /// </summary>
        public byte DataStorageConfiguration;
        /// <summary>
        /// Synchronisation setting of sensor IO-Link.
        /// </summary>
        public byte Synchronisation;
        /// <summary>
        /// Function id of mapped device.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] FunctionId;
        /// <summary>
        /// IO-Link inspection level.
        /// </summary>
        public byte InspectionLevel;
        /// <summary>
        /// Vendor id of mapped device.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] VendorId;
        /// <summary>
        /// Device id of mapped device.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public byte[] DeviceId;
        /// <summary>
        /// Unique serial number of mapped device.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] SerialNumber;
        /// <summary>
        /// Size of input data, encoded as in the original IODD.
        /// </summary>
        /// <remarks>
        /// InputLength encoding:
        /// <br/>bit 0: variable size
        /// <br/>bit 1-5: size-1 in case of variable size, otherwise size in bytes.
        /// <br/>bit 6-7: 0 = bits (size is in bytes), 1 = bytes, 2 = 32 byte SIO, 3 = digital in/out (plus bits 0:4 contain channel number)
        /// </remarks>
        public byte InputLength;
        /// <summary>
        /// Size of output data, encoded as in the original IODD.
        /// </summary>
        /// <remarks>
        /// OutputLength encoding:
        /// <br/>bit 0: variable size
        /// <br/>bit 1-5: size-1 in case of variable size, otherwise size in bytes.
        /// <br/>bit 6-7: 0=bits (size is in bytes), 1 = bytes, 2 = 32 byte SIO, 3 = digital in/out (plus bits 0:4 contain channel number)
        /// </remarks>
        public byte OutputLength;
    }
}
