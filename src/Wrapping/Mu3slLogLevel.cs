/*
 * Combinable log-level bits; ALL equals 7, the three bits together.
 */
using System;
namespace Selvinex.Wrapping
{
    [Flags]
    public enum Mu3slLogLevel : int
    {
        ERRORS =1,
        WARNINGS=2,
        NOTE=4,
        ALL=ERRORS|WARNINGS|NOTE
    }
}
