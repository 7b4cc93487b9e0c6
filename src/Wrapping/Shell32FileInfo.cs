/*
 * SHGetFileInfo output; with CharSet.Auto the strings are UTF-16 of 260 and 80 characters, making
 * the struct 692 bytes on 32-bit and 696 on 64-bit.
 */
using System;
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct Shell32FileInfo
    {
        public IntPtr IconHandle;
        public int IconIndex;
        public uint Attributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string DisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string TypeName;
    }
}
