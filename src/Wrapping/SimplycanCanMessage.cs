/*
 * Packed 17-byte frame: Timestamp, Identifier, Dlc, then eight data bytes in Frame with no
 * padding.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SimplycanCanMessage
    {
        public uint Timestamp;
        public uint Identifier;
        public byte Dlc;
        public ulong Frame;
    }
}
