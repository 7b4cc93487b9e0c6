namespace Selvinex.Wrapping
{

/// <summary>
/// One CAN frame. Frame packs the eight data bytes into a single ulong, with data byte 0 in the
/// lowest byte on little-endian.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
public struct NtcanCanMessage
{
  /// <summary>
  /// This can hold either an 11-bit or a 29-bit identifier, so use the full uint width.
  /// </summary>
  public uint Identifier;
  public byte Flags;
  public byte Lost;
  public ushort Reserved;
  public ulong Frame;
}

}
