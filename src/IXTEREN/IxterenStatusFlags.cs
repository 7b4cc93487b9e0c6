using System;

namespace Selvinex.IXTEREN
{
    /// <summary>
    /// The underlying type is uint because Error uses bit 31 (0x80000000), which does not fit in a
    /// signed int. The low 16 bits and bit 29 (0x20000000) have no member.
    /// </summary>
    [Flags]
    public enum IxterenStatusFlags : uint
    {
        None = 0x00000000,
        BrakeReleased = 0x00010000,
        LimitReached = 0x00020000,
        ModuleReferenced = 0x00040000,
        NoWorkpieceDetected = 0x00080000,
        WorkpieceGripped = 0x00100000,
        PositionReached = 0x00200000,
        /// <summary>
        /// There is a gap from bit 22 to bit 23 between PositionReached and ReadyForOperation.
        /// Those bits have no name here.
        /// </summary>
        ReadyForOperation = 0x01000000,
        BusControlAuthority = 0x02000000,
        ReadyForShutdown = 0x04000000,
        RequestNotFeasible = 0x08000000,
        Success = 0x10000000,
        Warning = 0x40000000,
        Error = 0x80000000
    }

}
