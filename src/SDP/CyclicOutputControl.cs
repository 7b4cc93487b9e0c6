using System;

namespace Selvinex.SDP
{
    /// <summary>
    /// 16-bit control word. AllowMoving is DeactivateStop | DeactivateFastStop (0x4000 | 0x8000 =
    /// 0xC000), so both bits have to be set before motion is allowed; clearing either one brings
    /// back a stop.
    /// </summary>
    [Flags]
    public enum CyclicOutputControl : ushort
    {
        None = 0x0000,
        SetSignalA = 0x0001,
        SetSignalB = 0x0002,
        MoveWithJerk = 0x0004,
        MoveWithAcceleration = 0x0008,
        MoveWithCurrent = 0x0010,
        MoveWithVelocity = 0x0020,
        MoveToPosition = 0x0040,
        MoveToPositionRelative = 0x0080,
        Reserved1 = 0x0100,
        ExecuteReference = 0x0200,
        Reserved2 = 0x0400,
        Reserved3 = 0x0800,
        ExecuteReboot = 0x1000,
        QuitError = 0x2000,
        DeactivateStop = 0x4000,
        DeactivateFastStop = 0x8000,

        AllowMoving = 0xC000
    }
}
