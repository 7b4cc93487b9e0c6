/*
 * Three values numbered by position: INTERNAL_SWITCH_NONE = 0, the default, then HW1 = 1 and
 * HW1_HW2 = 2.
 */
namespace Selvinex.SMP {
    public enum SmpInternalInUsage : int {
        INTERNAL_SWITCH_NONE,
        INTERNAL_SWITCH_HW1,
        INTERNAL_SWITCH_HW1_HW2
    }
}
