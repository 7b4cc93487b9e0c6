/*
 * Bit flags for the cyclic process data of an SDP port. Inputs report which motion quantities are
 * active, the digital input levels and a 16-bit status word. Outputs carry a 16-bit control word
 * and eight digital outputs. Each member is one bit, so values combine with OR and are tested with
 * a mask or HasFlag.
 */
using System;
using System.Collections.Concurrent;
using Selvinex.Wrapping;

namespace Selvinex.SDP
{
    [Flags]
    public enum CyclicInputMotion
    {
        None = 0x0000,
        Jerk = 0x0001,
        Acceleration = 0x0002,
        Current = 0x0004,
        Velocity = 0x0008,
        Position = 0x0010,
        PositionRelative = 0x0020,
        Reserved = 0x0040,
        Referencing = 0x0080
    }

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

    /// <summary>
    /// Bits 2 to 5 and bit 7 are reserved; Info, Warning and Error take the top three bits of the
    /// word.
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

    /// <summary>
    /// Declared as ushort so a value fits the 16-bit control word. AllowMoving sets both deactivate
    /// bits, 0x4000 OR 0x8000, which gives 0xC000, so HasFlag(AllowMoving) is true only when both
    /// bits are set.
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
        AllowMoving = DeactivateStop | DeactivateFastStop
    }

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
