using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping {
    /// <summary>
    /// Pack 1, so the fields follow one another without padding and offsets must match the driver's
    /// layout exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0x01)]
    public struct Cifx32dllBoardInfo {
        /// <summary>Value of the board error number.</summary>
        public Int32 BoardError;

        /// <summary>Name of the board. This is a system wide unique name as given by the configuration manager.</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x0010)]
        public String BoardName;

        /// <summary>User defined alias for a board. This is not a unique name, but the restriction is given by the configuration manager, that all aliases differs from the names.</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x0010)]
        public String BoardAlias;

        /// <summary>Board identification.</summary>
        public UInt32 BoardId;

        /// <summary>Error number concerning the board.</summary>
        public UInt32 SystemError;

        /// <summary>Bus physical address of the board.</summary>
        public UInt32 PhysicalAddress;

        /// <summary>IRQ number used by the board, if IRQ are supported.</summary>
        public UInt32 IrqNumber;

        /// <summary>Board IRQ enabled (1=enabled, 0=disabled).</summary>
        public byte IrqEnabled;

        /// <summary>Number of communication channels (CPU or communication channels) of the board. Number of <see cref="Cifx32dllChannelInfo"/> structures in the array.</summary>
        public UInt32 ChannelCount;

        /// <summary>Size of the common dual port memory in bytes, i.e., the total area on the board used by the firmware system to communicate with all channels.</summary>
        public UInt32 DpmTotalSize;

        /// <summary>Zero terminated cookie string (always set to 'CIFX' after a board reset).</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x0004)]
        public String Cookie;

        /// <summary>Size of the dual port memory area per channel in bytes.</summary>
        public UInt32 ChannelTotalSize;

        /// <summary>Device number (Dip-switch or Hardware setting).</summary>
        public UInt32 DeviceNumber;

        /// <summary>Device serial number.</summary>
        public UInt32 SerialNumber;

        /// <summary>
        /// Exactly 4 entries, as set by SizeConst.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x0004)]
        public UInt16[] HardwareOptions;

        /// <summary>Device manufacturer code.</summary>
        public UInt16 Manufacturer;

        /// <summary>Device production year.</summary>
        public UInt16 ProductionDate;

        /// <summary>
        /// Licence and device identification fields that follow the production date. Their order
        /// must stay as it is.
        /// </summary>
        public UInt32 LicenseFlags1;

        public UInt32 LicenseFlags2;

        public UInt16 NetxLicenseId;

        public UInt16 NetxLicenseFlags;

        public UInt16 DeviceClass;

        public byte HardwareRevision;

        public byte HardwareCompatibility;

        public byte DeviceIdNumber;

        public byte Reserved1;

        /// <summary>
        /// Trailing reserved field; removing it changes the size of the struct.
        /// </summary>
        public UInt16 Reserverd2;
    }
}
