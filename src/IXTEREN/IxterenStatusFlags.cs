using System;

namespace Selvinex.IXTEREN
{
    /// <summary>
    /// The underlying type is uint because Error uses bit 31 (0x80000000), which does not fit in a
    /// signed int. GpeActivated, WpLost, WrongWpGripped, WpPreGripStarted and CmdRcvdTgl have no
    /// value in the older enum; their values are chosen here (GpeActivated on bit 7 like the
    /// control flag ActivateGpe, the others on free bits in the order the short names list them).
    /// </summary>
    [Flags]
    public enum IxterenStatusFlags : uint
    {
        None = 0x00000000,
        GpeActivated = 0x00000080,
        WpLost = 0x00000100,
        WrongWpGripped = 0x00000200,
        BrakeReleased = 0x00010000,
        SoftlimitReached = 0x00020000,
        Referenced = 0x00040000,
        NoWpDetected = 0x00080000,
        WpGripped = 0x00100000,
        PosReached = 0x00200000,
        WpPreGripStarted = 0x00400000,
        ReadyForOp = 0x01000000,
        CtrlAuthorityFb = 0x02000000,
        ReadyForSd = 0x04000000,
        NotFeasible = 0x08000000,
        CmdSuccess = 0x10000000,
        CmdRcvdTgl = 0x20000000,
        Warning = 0x40000000,
        Error = 0x80000000
    }

}
