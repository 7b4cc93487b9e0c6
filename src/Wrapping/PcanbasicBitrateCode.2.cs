namespace Selvinex.Wrapping
{

// Bit rate codes (BTRx)
public enum PcanbasicBitrateCode: ushort
{
  // 1 MBit/s
  Bit1000000      = (0x00 << 8) | 0x14,

  // 800 kBit/s
  Bit800000       = (0x00 << 8) | 0x16,

  // 500 kBit/s
  Bit500000       = (0x00 << 8) | 0x1C,

  // 250 kBit/s
  Bit250000       = (0x01 << 8) | 0x1C,

  // 125 kBit/s
  Bit125000       = (0x03 << 8) | 0x1C,

  // 100 kBit/s
  Bit100000       = (0x43 << 8) | 0x2F,

  // 95,238 kBit/s
  Bit95200        = (0xC3 << 8) | 0x4E,

  // 83,333 kBit/s
  Bit83300        = (0x4B << 8) | 0x14,

  // 50 kBit/s
  Bit50000        = (0x47 << 8) | 0x2F,

  // 47,619 kBit/s
  Bit47600        = (0x14 << 8) | 0x14,

  // 33,333 kBit/s
  Bit33300        = (0x1D << 8) | 0x14,

  // 20 kBit/s
  Bit20000        = (0x53 << 8) | 0x2F,

  // 10 kBit/s
  Bit10000        = (0x67 << 8) | 0x2F,

  // 5 kBit/s
  Bit5000         = (0x7F << 8) | 0x7F,
}

}
