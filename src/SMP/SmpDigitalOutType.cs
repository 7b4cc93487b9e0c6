/*
 * Digital output usages numbered by position. DIGITAL_OUT_NORMAL is 0 and the default, and the
 * five DIGITAL_OUT_STATE_OUT2_ members take 1 to 5.
 */
namespace Selvinex.SMP {
    public enum SmpDigitalOutType : int {
        DIGITAL_OUT_NORMAL,
        DIGITAL_OUT_STATE_OUT2_MOVING,
        DIGITAL_OUT_STATE_OUT2_POS_REACHED,
        DIGITAL_OUT_STATE_OUT2_BRAKE,
        DIGITAL_OUT_STATE_OUT2_WARNING,
        DIGITAL_OUT_STATE_OUT2_PHRASE_MODE
    }
}
