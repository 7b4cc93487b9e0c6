using System;

namespace Selvinex.Wrapping {
    /// <summary>
    /// No StructLayout attribute is given; three Int32 fields, so the default layout is 12 bytes.
    /// </summary>
    public struct Cifx32dllChannelIoInfo {
        /// <summary>Total size of the DP</summary>
        public Int32 TotalSize;

        /// <summary>Reserved</summary>
        public Int32 Reserved;

        /// <summary>If 0 completely shared, if 1 io input areas are mirrored</summary>
        public Int32 IoMode;
    }
}
