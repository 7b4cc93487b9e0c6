namespace Selvinex.Wrapping
{

/// <summary>
/// FTDI chip type codes. Unknown sits at 3, between the named chips, so the order here is not a
/// ranking of chip generations.
/// </summary>
public enum Ftd2xxChipType: int
{
  FTU232BM = 0, // official naming is U232BM
  FT8U232AM = 1, // official naming is U232AM
  FT8U100AX = 2, // official naming is U100AX
  Unknown = 3,
  FT2232C = 4,
  FT232R = 5,
  FT2232H = 6,
  FT4232H = 7,
  FT232H = 8,
}

}
