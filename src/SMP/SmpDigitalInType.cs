/*
 * Digital input usages numbered by position, from DIGITAL_IN_NORMAL = 0, the default, to
 * DIGITAL_IN_TRIGGER_INPUT = 6.
 */
namespace Selvinex.SMP {
    public enum SmpDigitalInType : int {
        DIGITAL_IN_NORMAL,
        DIGITAL_IN_PROGRAM,
        DIGITAL_IN_HW1_EXT,
        DIGITAL_IN_HW1_HW2_EXT,
        DIGITAL_IN_HW1_REF_EXT,
        DIGITAL_IN_HW1_REF_HW2_EXT,
        DIGITAL_IN_TRIGGER_INPUT
    }
}
