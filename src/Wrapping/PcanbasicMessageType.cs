using System;
namespace Selvinex.Wrapping
{
    /// <summary>
    /// see https://www.peak-system.com/PCAN-Basic.239.0.html?&L=1
    /// </summary>
    [Flags]
    public enum PcanbasicMessageType : byte
    {
        /// <summary>
        /// Regular CAN frame (CAN 2.0A/B)
        /// </summary>
        Standard = 0x00,
        /// <summary>
        /// Remote-Transfer-Request frame
        /// </summary>
        Rtr = 0x01,
        /// <summary>
        /// Extended frame (CAN 2.0B)
        /// </summary>
        Extended = 0x02,
        /// <summary>
        /// Status frame.
        /// </summary>
        Status = 0x80
    }
}
