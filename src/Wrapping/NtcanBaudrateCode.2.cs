namespace Selvinex.Wrapping
{

/// <summary>
/// Driver-specific baud rate indices, not rates. The index 0x000F has no member.
/// </summary>
public enum NtcanBaudrateCode: uint
{
  Bit1000000  = 0x0000,
  Bit666600   = 0x0001,
  Bit500000   = 0x0002,
  Bit333300   = 0x0003,
  Bit250000   = 0x0004,
  Bit166000   = 0x0005,
  Bit125000   = 0x0006,
  Bit100000   = 0x0007,
  Bit66600    = 0x0008,
  Bit50000    = 0x0009,
  Bit33300    = 0x000A,
  Bit20000    = 0x000B,
  Bit12500    = 0x000C,
  Bit10000    = 0x000D,
  Bit800000   = 0x000E,
  Bit83300    = 0x0010,
}

}
