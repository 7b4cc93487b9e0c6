/*
 * Configuration selectors numbered implicitly from RESERVED0 = 0 to ENABLE_TTL = 17, so inserting
 * a member shifts every later value.
 */
namespace Selvinex.Wrapping
{
    public enum Mu3slConfigurationProperty : int
    {
        RESERVED0,
        FREQ_SPI,
        MASTERVER,
        MASTERREV,
        SLAVE_ID,
        FREQ_SCD,
        CLKENI,
        FREQ_AGS,
        SLAVE_COUNT,
        START_CONTROL_FRAME,
        REG_END,
        FREQ_SSI,
        READ_STATUS_ENABLE,
        USB_PERFORMANCE,
        READ_GAIN_ENABLE,
        BP,
        UPDATE_BISSID_ENABLE,
        ENABLE_TTL
    }
}
