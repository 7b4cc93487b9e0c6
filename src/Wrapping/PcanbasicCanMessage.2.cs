namespace Selvinex.Wrapping
{

// Represents a PCAN message
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi, Pack = 1)]
public struct PcanbasicCanMessage
{
  // 11/29-bit message identifier
  public uint Identifier;

  // Type of the message
  public PcanbasicMessageType Type;

  // Data Length Code of the message (0..8)
  public byte Length;

  // Data of the message (DATA[0]..DATA[7])
  public ulong Frame;
}

}
