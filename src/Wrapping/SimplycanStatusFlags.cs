/*
 * Status bits 0x01 to 0x40; no member is zero, so an all-clear value prints as 0.
 */
using System;
namespace Selvinex.Wrapping
{
    [Flags]
    public enum SimplycanStatusFlags : ushort
    {
        Running = 0x01,
        Reset = 0x02,
        BusOff = 0x04,
        Error = 0x08,
        RxOverrun = 0x10,
        TxOverrun = 0x20,
        /// <summary>
        /// if TxFree == 0
        /// </summary>
        Pending = 0x40
    }
}
