using System;

namespace Selvinex.SDP
{
    /// <summary>
    /// One bit per digital input, from Input1 at 0x01 up to Input8 at 0x80.
    /// </summary>
    [Flags]
    public enum CyclicInputDigitals
    {
        None = 0x00,
        Input1 = 0x01,
        Input2 = 0x02,
        Input3 = 0x04,
        Input4 = 0x08,
        Input5 = 0x10,
        Input6 = 0x20,
        Input7 = 0x40,
        Input8 = 0x80
    }
}
