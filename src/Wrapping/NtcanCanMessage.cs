/*
 * CAN frame record of 16 bytes: Identifier, Flags, Lost and Reserved, then eight data bytes packed
 * in Frame.
 */
using System;
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NtcanCanMessage
    {
        public uint Identifier;
        public byte Flags;
        public byte Lost;
        public ushort Reserved;
        public ulong Frame;
    }
}
