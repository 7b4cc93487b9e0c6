/*
 * Encoded bit-rate values; each member's name states the rate and its number is the code.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// The codes do not sort by rate: Bit47600 is 0x1414 while Bit100000 is 0x432f, so a rate
    /// cannot be found by comparing codes, and each code must be used as written. Names round down,
    /// as with Bit95200 for 95,238 bit/s, so the name text is not the exact rate.
    /// </summary>
    public enum PcanbasicBitrateCode : ushort
    {
        /// <summary>
        /// 1 MBit/sec
        /// </summary>
        Bit1000000 = 0x0014,
        /// <summary>
        /// 800 kBit/sec
        /// </summary>
        Bit800000 = 0x0016,
        /// <summary>
        /// 500 kBit/sec
        /// </summary>
        Bit500000 = 0x001c,
        /// <summary>
        /// 250 kBit/sec
        /// </summary>
        Bit250000 = 0x011c,
        /// <summary>
        /// 125 kBit/sec
        /// </summary>
        Bit125000 = 0x031c,
        /// <summary>
        /// 100 kBit/sec
        /// </summary>
        Bit100000 = 0x432f,
        /// <summary>
        /// 95,238 kBit/sec
        /// </summary>
        Bit95200 = 0xc34e,
        /// <summary>
        /// 83,333 kBit/sec
        /// </summary>
        Bit83300 = 0x4b14,
        /// <summary>
        /// 50 kBit/sec
        /// </summary>
        Bit50000 = 0x472f,
        /// <summary>
        /// 47,619 kBit/sec
        /// </summary>
        Bit47600 = 0x1414,
        /// <summary>
        /// 33,333 kBit/sec
        /// </summary>
        Bit33300 = 0x1d14,
        /// <summary>
        /// 20 kBit/sec
        /// </summary>
        Bit20000 = 0x532f,
        /// <summary>
        /// 10 kBit/sec
        /// </summary>
        Bit10000 = 0x672f,
        /// <summary>
        /// 5 kBit/sec
        /// </summary>
        Bit5000 = 0x7f7f
    }
}
