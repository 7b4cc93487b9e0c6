using System;

namespace Selvinex.Wrapping {
    /// <summary>
    /// Backed by UInt16. Values start at 2, so 0 is not a named mode.
    /// </summary>
    public enum Cif32dllResetMode : UInt16 {
        Cold  = 2,
        Warm  = 3,
        Boot  = 4
    }
}
