/*
 * Mirrors the Win32 DCB in 28 bytes; DcbLength must hold that size, and Flags packs its bit
 * fields.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Kernel32Dcb
    {
        public uint DcbLength, BaudRate, Flags;
        public ushort Reserved1, XonLim, XoffLim;
        public byte ByteSize, Parity, StopBits;
        public sbyte XonChar, XoffChar, ErrorChar, EofChar, EventChar;
        public ushort Reserved2;
    }
}
