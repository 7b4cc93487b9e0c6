using System;

namespace Selvinex.SDP
{
    /// <summary>
    /// Motion flags reported in the input image; bit 0x40 is reserved and carries no meaning.
    /// </summary>
    [Flags]
    public enum CyclicInputMotion
    {
        None = 0x00,
        Jerk = 0x01,
        Acceleration = 0x02,
        Current = 0x04,
        Velocity = 0x08,
        Position = 0x10,
        PositionRelative = 0x20,
        Reserved = 0x40,
        Referencing = 0x80
    }
}
