using System;
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    /// <summary>
    /// see https://www.peak-system.com/PCAN-Basic.239.0.html?&L=1
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PcanbasicCanMessage
    {
        /// <summary>
        /// Holds the ID of the CAN message
        /// 11 or 29 bit
        /// </summary>
        public uint Identifier;
        /// <summary>
        /// Combination of valid MessageType bits 
        /// </summary>
        public PcanbasicMessageType Type;
        /// <summary>
        /// Indicates how many byte are used in Data[] of this Message 0..8
        /// </summary>
        public byte Length;
        /// <summary>
        /// databytes of message
        /// </summary>
        public ulong Frame;
    }
}
