using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping {
    /// <summary>
    /// The driver name uses a 16-character inline buffer. Exactly 4 board entries are always
    /// marshalled.
    /// </summary>
    public struct Cif32dllDriverInfo {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x0010)]
        public String Driver;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x0004)]
        public Cif32dllBoardInfo[] Boards;
    }
}
