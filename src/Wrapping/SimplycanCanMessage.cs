/*
 * Frame of 17 bytes: Timestamp, Identifier, Dlc, then eight data bytes in Frame with no padding,
 * padded at the end to the 20 bytes of the native record.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 20)]
    public struct SimplycanCanMessage
    {
        public uint Timestamp;
        public uint Identifier;
        public byte Dlc;
        public ulong Frame;
    }
}
