/*
 * Packed 4-byte status: a ushort of SimplycanStatusFlags bits, then the TxFree count.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SimplycanCanStatus
    {
        public SimplycanStatusFlags Flags;
        /// <summary>
        /// 0-12; 255
        /// </summary>
        public ushort TxFree;
    }
}
