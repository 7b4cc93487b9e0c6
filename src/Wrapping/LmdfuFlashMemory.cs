/*
 * Flash geometry record: two ushort counts, then two uint addresses, 12 bytes with no padding.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct LmdfuFlashMemory
    {
        public ushort FlashBlockSize, NumberFlashBlocks;
        public uint FlashTopAddress, ApplicationStartAddress;
    }
}
