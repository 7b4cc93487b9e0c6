/*
 * Packed 63-byte ANSI device description made of five fixed-width strings.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SimplycanDeviceInfo
    {
        /// <summary>
        /// ByValTStr keeps room for a terminator, so each field holds at most SizeConst − 1
        /// characters; SerialNumber, for example, holds at most 8.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)] public string FirmwareVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)] public string HardwareVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)] public string ProductVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)] public string ProductString;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)] public string SerialNumber;
    }
}
