/*
 * Board status record of 28 bytes: four ushort versions, an int State, a 14-character ANSI Device
 * string and the Features bits.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NtcanBoardStatus
    {
        public ushort Hardware;
        public ushort Firmware;
        public ushort Driver;
        public ushort Dll;
        public NtcanReturnCode State;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)] public string Device;
        public NtcanDeviceFeature Features;
    }
}
