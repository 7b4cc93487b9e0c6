namespace Selvinex.Wrapping
{

// Represents a timestamp of a received PCAN message
// Total Microseconds = micros + 1000 * millis + 0x100000000 * 1000 * millis_overflow
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct PcanbasicCanTimestamp
{
  // Base-value: milliseconds: 0.. 2^32-1
  public uint Milliseconds;

  // Roll-arounds of millis
  public ushort Overflow;

  // Microseconds: 0..999
  public ushort Microseconds;
}

}
