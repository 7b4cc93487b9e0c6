using System;

namespace Selvinex.Wrapping {
    /// <summary>
    /// Flag bits; several failures can be set at the same time. None (0) means no failure.
    /// </summary>
    [Flags]
    public enum Cif32dllSystemFailure : byte {
        None = 0x00,

        WrongParameterization = 0x01,
        AutoClearActivated    = 0x02,
        NoDataExchange        = 0x04,
        FatalError            = 0x08,
        BusError              = 0x10,
        HostProgramNotReady   = 0x20,
        ProfibusTimeout       = 0x40,
    }
}
