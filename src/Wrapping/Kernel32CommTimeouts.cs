/*
 * Mirrors COMMTIMEOUTS in milliseconds; the total read limit is multiplier × bytes + constant, so
 * 10×8+100 gives 180.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Kernel32CommTimeouts
    {
        public uint ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant;
        public uint WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant;
    }
}
