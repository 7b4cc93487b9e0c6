using System;

namespace Selvinex.IO
{
    /// <summary>
    /// Slave diagnostic bits stored in a ushort; the low byte and high byte hold separate groups of
    /// flags. The Reserved bits have no meaning but keep their positions.
    /// </summary>
    [Flags]
    public enum ProfibusPortSlaveState : ushort
    {
        None = 0x0000,
        NonExistent = 0x0001,
        NotReady = 0x0002,
        ConfigFault = 0x0004,
        ExtDiag = 0x0008,
        NotSupported = 0x0010,
        WrongResponse = 0x0020,
        ParamFault = 0x0040,
        MasterLock = 0x0080,

        ParamRequired = 0x0100,
        StatisticDiag = 0x0200,
        Reserved1 = 0x0400,
        Watchdog = 0x0800,
        FreezeMode = 0x1000,
        SyncMode = 0x2000,
        Reserved2 = 0x4000,
        Deactivated = 0x8000
    }
}
