namespace Selvinex.Wrapping
{
    /// <summary>
    /// Undefined is -1, so that value 0 can be the first real range, ±15 V.
    /// </summary>
    public enum BiodaqValueRange
    {
        Undefined            = -1,

        /// <summary>
        /// In the names, p stands for a decimal point and Minus/Plus give the lower and upper
        /// limits; for example VoltMinus2p5Plus2p5 is -2.5 V to +2.5 V.
        /// </summary>
        VoltMinus15Plus15    = 0,

        VoltMinus10Plus10    = 1,

        VoltMinus5Plus5      = 2,

        VoltMinus2p5Plus2p5  = 3,

        VoltMinus1p25Plus1p25 = 4,

        VoltMinus1Plus1      = 5,

        Volt0Plus15          = 6,

        Volt0Plus10          = 7,

        Volt0Plus5           = 8,

        Volt0Plus2p5         = 9,

        Volt0Plus1p25        = 10,

        Volt0Plus1           = 11,

        /// <summary>
        /// Millivolt ranges start at 12.
        /// </summary>
        MilliVoltMinus625Plus625         = 12,

        MilliVoltMinus500Plus500         = 13,

        MilliVoltMinus312p5Plus312p5     = 14,

        MilliVoltMinus200Plus200         = 15,

        MilliVoltMinus150Plus150         = 16,

        MilliVoltMinus100Plus100         = 17,

        MilliVoltMinus50Pluso50          = 18,

        MilliVoltMinus30Plus30           = 19,

        MilliVoltMinus20Plus20           = 20,

        MilliVoltMinus15Plus15           = 21,

        MilliVoltMinus10Plus10           = 22,

        MilliVoltMinus5Plus5             = 23,

        MilliVolt0Plus625                = 24,

        MilliVolt0Plus500                = 25,

        MilliVolt0Plus150                = 26,
        
        MilliVolt0Plus100                = 27,

        MilliVolt0Plus50                 = 28,

        MilliVolt0Plus20                 = 29,

        MilliVolt0Plus15                 = 30,

        MilliVolt0Plus10                 = 31,

        /// <summary>
        /// Current ranges start at 32.
        /// </summary>
        MilliAmpereMinus20Plus20         = 32,

        MilliAmpere0Plus20               = 33,

        MilliAmpereMinus4Plus20          = 34,

        MilliAmpere0Plus24               = 35,

        /// <summary>
        /// Further voltage ranges are appended after the current ranges, so they do not follow the
        /// order by unit.
        /// </summary>
        VoltMinus2Plus2                  = 36,

        VoltMinus4Plus4                  = 37,

        VoltMinus20Plus20                = 38
    }
}
