namespace Selvinex.Wrapping
{

/// <summary>
/// The master state is coded in the top two bits, from 0x00 to 0xC0 in steps of 0x40.
/// </summary>
public enum DplibMasterState: byte
{
  Offline   = 0x00,
  Stop      = 0x40,
  Clear     = 0x80,
  Operate   = 0xC0,
}

}
