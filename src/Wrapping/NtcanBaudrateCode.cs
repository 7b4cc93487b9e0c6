/*
 * Baud-rate table indices: codes 0x00 to 0x0E, then 0x10, with 0x0F skipped.
 */
namespace Selvinex.Wrapping
{
    public enum NtcanBaudrateCode : uint
    {
        Bit1000000 = 0x00000000,
        Bit666600 = 0x00000001,
        Bit500000 = 0x00000002,
        Bit333300 = 0x00000003,
        Bit250000 = 0x00000004,
        Bit166000 = 0x00000005,
        Bit125000 = 0x00000006,
        Bit100000 = 0x00000007,
        Bit66600 = 0x00000008,
        Bit50000 = 0x00000009,
        Bit33300 = 0x0000000A,
        Bit20000 = 0x0000000B,
        Bit12500 = 0x0000000C,
        Bit10000 = 0x0000000D,
        /// <summary>
        /// Bit800000 is code 0x0E and comes after Bit10000, so the codes do not sort by rate.
        /// </summary>
        Bit800000 = 0x0000000E,
        Bit83300 = 0x00000010
    }
}
