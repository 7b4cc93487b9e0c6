/*
 * Device interface record; set Size to Marshal.SizeOf before use, which is 28 bytes on 32-bit and
 * 32 on 64-bit.
 */
using System;
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SetupapiDeviceInterfaceData
    {
        public int Size;
        public Guid ClassGuid;
        public int Flags;
        public IntPtr Reserved;
    }
}
