using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    /// <summary>
    /// see https://www.peak-system.com/PCAN-Basic.239.0.html?&L=1
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PcanbasicCanTimestamp
    {
        /// <summary>
        /// Counts the number of milliseconds after calling the CAN_Initialize function
        /// </summary>
        public uint Milliseconds;
        /// <summary>
        /// Counts the number of times the Milliseconds counter has run through its full range
        /// </summary>
        public ushort Overflow;
        /// <summary>
        /// Microseconds, that are not solved within a millisecond
        /// Valid values are from 0 to 999
        /// </summary>
        public ushort Microseconds;
    }
}
