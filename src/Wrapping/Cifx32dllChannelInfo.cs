using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping {
    /// <summary>
    /// Pack 1 with fixed-size strings, so the name fields take 16 and 63 characters in the
    /// marshalled layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0x01)]
    public struct Cifx32dllChannelInfo {
        /// <summary>See Board info</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x0010)]
        public String BoardName;

        /// <summary>Alias of the board the channel belongs to</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x0010)]
        public String BoardAlias;

        /// <summary>Equal to the board</summary>
        public UInt32 DeviceNumber;

        /// <summary>Equal to the board</summary>
        public UInt32 SerialNumber;

        /// <summary>Firmware major number - INT-INT-INT-INT (v1.2.3.4)</summary>
        public UInt16 FirmwareMajorVersion;

        /// <summary>Firmware minor number - INT-INT-INT-INT (v1.2.3.4)</summary>
        public UInt16 FirmwareMinorVersion;

        /// <summary>Firmware version - INT-INT-INT-INT (v1.2.3.4)</summary>
        public UInt16 FirmwareBuildNumber;

        /// <summary>Firmware revision - INT-INT-INT-INT (v1.2.3.4)</summary>
        public UInt16 FirmwareRevision;

        /// <summary>Firmware name length</summary>
        public byte FirmwareNameLength;

        /// <summary>Firmware name zero terminated</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x003F)]
        public String FirmwareName;

        /// <summary>Firmware build year</summary>
        public UInt16 FirmwareBuildYear;

        /// <summary>Firmware build month</summary>
        public byte FirmwareBuildMonth;

        /// <summary>Firmware build day</summary>
        public byte FirmwareBuildDay;

        /// <summary>Error number concerning the channel</summary>
        public UInt32 ChannelError;

        /// <summary>Number of accesses to the channel</summary>
        public UInt32 OpenCount;

        /// <summary>Number of put packet - 1.6.6</summary>
        public UInt32 PutPacketCount;

        /// <summary>Number of get packet - 1.6.6</summary>
        public UInt32 GetPacketCount;

        /// <summary>Size of send and receive mailbox, max. size of a packet - 1.7.4</summary>
        public UInt32 MailboxSize;

        /// <summary>Number of process data input areas configured in COMX</summary>
        public UInt32 IoInAreaCount;

        /// <summary>Number of process data outputs areas configured in COMX</summary>
        public UInt32 IoOutAreaCount;

        /// <summary>
        /// Size of the handshake area of the channel.
        /// </summary>
        public UInt32 HandshakeSize;

        /// <summary>netX OS Bit map-Only for internal use!!!</summary>
        public UInt32 NetxStatusFlags;

        /// <summary>Host OS Bit map-Only for internal use!!!</summary>
        public UInt32 HostStatusFlags;

        /// <summary>
        /// Change-of-state flags on the host side and on the device side.
        /// </summary>
        public UInt32 HostCosFlags;

        public UInt32 DeviceCosFlags;
    }
}
