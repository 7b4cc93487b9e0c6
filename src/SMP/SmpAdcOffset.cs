namespace Selvinex.SMP
{
    /// <summary>
    /// The code differs from the offset in the name: codes 1 to 4 are positive steps and 5 to 8 are
    /// the matching negative ones. For example ADC_OFFSET_M500 is code 5.
    /// </summary>
    public enum SmpAdcOffset : int
    {
        ADC_OFFSET_0 = 0x00,
        ADC_OFFSET_500 = 0x01,
        ADC_OFFSET_1000 = 0x02,
        ADC_OFFSET_1500 = 0x03,
        ADC_OFFSET_2000 = 0x04,
        ADC_OFFSET_M500 = 0x05,
        ADC_OFFSET_M1000 = 0x06,
        ADC_OFFSET_M1500 = 0x07,
        ADC_OFFSET_M2000 = 0x08
    }
}
