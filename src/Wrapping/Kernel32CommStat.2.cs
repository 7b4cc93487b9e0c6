namespace Selvinex.Wrapping
{

/// <summary>
/// Output of ClearCommError. Flags holds the packed status bits, and the two queue fields are byte
/// counts.
/// </summary>
public struct Kernel32CommStat
{
  public uint Flags;
  public uint InQueue;
  public uint OutQueue;
}

}
