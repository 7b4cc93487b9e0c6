/*
 * State bits of a module, the first byte of a GET_STATE reply. The code reads the byte whole and
 * names no single bit.
 */
using System;

namespace Selvinex.SMP {
    [Flags]
    public enum SmpStateFlags : byte {
        None = 0
    }
}
