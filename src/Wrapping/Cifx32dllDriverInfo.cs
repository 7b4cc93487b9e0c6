using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping {
    /// <summary>
    /// The version string uses a 32-character inline buffer. BoardCount gives the number of boards
    /// the driver reports.
    /// </summary>
    public struct Cifx32dllDriverInfo {
        /// <summary>Zero terminated driver version string</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x0020)]
        public String DriverVersion;

        /// <summary>Number of boards in the array</summary>
        public Int32 BoardCount;
    }
}
