/*
 * Fixed table of device records marshaled inline, always exactly 255 entries.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Tmgiolusbif20DeviceList
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)] public Tmgiolusbif20UsbDevice[] Devices;
    }
}
