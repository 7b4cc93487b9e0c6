namespace Selvinex.Wrapping
{

/// <summary>
/// DP master mode values. The width is ushort to match the native field.
/// </summary>
public enum DpbaseDpMode: ushort
{
  Offline   = 0x0000, // DP-Master status OFFLINE
  Stop      = 0x0001, // DP-Master status STOP
  Clear     = 0x0002, // DP-Master status CLEAR
  Autoclear = 0x0003, // DP-Master status AUTOCLEAR
  Operate   = 0x0004, // DP-Master status OPERATE
}

}
