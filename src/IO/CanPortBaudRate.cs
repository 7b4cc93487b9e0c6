namespace Selvinex.IO
{
    /// <summary>
    /// Each value is the bit rate in bit/s, so casting to int gives the rate directly; KBaud1000 is
    /// 1000000.
    /// </summary>
    public enum CanPortBaudRate
    {
        KBaud50 = 50000,
        KBaud100 = 100000,
        KBaud125 = 125000,
        KBaud250 = 250000,
        KBaud500 = 500000,
        KBaud1000 = 1000000
    }
}
