/*
 * Ramp modes of a positioning move. The code pins no numbers: they follow the order of the legacy
 * catalogue RobustConfiguration; the configuration record keeps three bits for it.
 */
namespace Selvinex.SMP {
    public enum SmpRampModeType : byte {
        RAMP_TRAPEZ_V2,
        RAMP_JERK,
        RAMP_LINEAR,
        RAMP_NO_RAMP
    }
}
