using System;

namespace Selvinex.SDP
{
    /// <summary>
    /// 16-bit status word. Bits 2 to 5 and bit 7 are reserved; the high bits carry motion, brake,
    /// reference and severity state. Test a flag with a bit AND, because several bits are usually
    /// set together.
    /// </summary>
    [Flags]
    public enum CyclicInputStatus
    {
        None = 0x0000,
        SignalA = 0x0001,
        SignalB = 0x0002,
        Reserved1 = 0x0004,
        Reserved2 = 0x0008,
        Reserved3 = 0x0010,
        Reserved4 = 0x0020,
        Operational = 0x0040,
        Reserved5 = 0x0080,
        Moving = 0x0100,
        PositionReached = 0x0200,
        MoveBlocked = 0x0400,
        Brake = 0x0800,
        Referenced = 0x1000,
        Info = 0x2000,
        Warning = 0x4000,
        Error = 0x8000
    }
}
