/*
 * One signed base offset, then a fixed run of sixteen signed offsets, 17 bytes in all.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Mu3slOffsetTable
    {
        public sbyte SpoBase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public sbyte[] SpoN;
    }
}
