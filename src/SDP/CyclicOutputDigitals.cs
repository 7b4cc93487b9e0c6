using System;

namespace Selvinex.SDP
{
    /// <summary>
    /// Byte-sized, one bit per output; all eight bits are used, Output8 being 0x80.
    /// </summary>
    [Flags]
    public enum CyclicOutputDigitals : byte
    {
        None = 0x00,
        Output1 = 0x01,
        Output2 = 0x02,
        Output3 = 0x04,
        Output4 = 0x08,
        Output5 = 0x10,
        Output6 = 0x20,
        Output7 = 0x40,
        Output8 = 0x80
    }
}
