using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping {
    /// <summary>
    /// Pack 1 removes padding, so Address starts at byte 4 and Irq at byte 8, giving 10 bytes in
    /// all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0x01)]
    public struct Cif32dllBoardInfo {
        public UInt16 Index;

        public UInt16 Availability;

        public UInt32 Address;

        public UInt16 Irq;
    }
}
