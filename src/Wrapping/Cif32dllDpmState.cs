using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping {
    /// <summary>
    /// Each status array holds exactly 16 bytes, as set by SizeConst. Arrays must be assigned with
    /// that length before the struct is marshalled.
    /// </summary>
    public struct Cif32dllDpmState {
        public Cif32dllSystemFailure Failure;

        public Cif32dllOperationMode Mode;

        public byte Address;

        public byte Event;

        public UInt16 Errors;

        public UInt16 Timeouts;

        /// <summary>
        /// Eight bytes that the layout keeps in place.
        /// </summary>
        public UInt64 Reserved;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x0010)]
        public byte[] Configurations;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x0010)]
        public byte[] Operations;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x0010)]
        public byte[] Diagnostics;
    }
}
