using Selvinex.Common;
using System;

namespace Selvinex.SDP
{
  /// <summary>Cyclic Output</summary>
  public class CyclicOutput
  {
    public CyclicOutputControl Control { get; internal set; }

    public CyclicOutputDigitals Digitals { get; private set; }

    public float Position { get; private set; }

    public float Velocity { get; private set; }

    public float Current { get; private set; }

    public float Acceleration { get; private set; }

    public float Jerk { get; private set; }

    public CyclicOutput(CyclicOutputControl control, CyclicOutputDigitals digitals,
      float position, float velocity, float current, float acceleration, float jerk)
    {
      Control = control;
      Digitals = digitals;
      Position = position;
      Velocity = velocity;
      Current = current;
      Acceleration = acceleration;
      Jerk = jerk;
    }

    public CyclicOutput(CyclicOutputControl control)
      : this(control, CyclicOutputDigitals.None, 0, 0, 0, 0, 0)
    {
    }

    public CyclicOutput()
      : this(CyclicOutputControl.None)
    {
    }

    public override string ToString()
    {
      // Control is shown as four hex digits and Digitals as two, followed by the five float
      // values.
      return Strings.WordSequence(((ushort)Control).ToString("X4"), ((byte)Digitals).ToString("X2"), Position, Velocity, Current, Acceleration, Jerk);
    }

    /// <summary>
    /// Frame layout is 24 bytes: Control at offsets 0-1, a zero byte and then Digitals at 2-3, then
    /// five 4-byte floats from offset 4 to 23.
    /// </summary>
    public byte[] ToBytes()
    {
      // BitConverter uses the machine's byte order, which is assumed little endian by the swap
      // below. Control stays in that order and is not reversed.
      byte[] bytes = Bytes.Combine(BitConverter.GetBytes((ushort)Control), new byte[] { 0, (byte)Digitals }, BitConverter.GetBytes(Position), BitConverter.GetBytes(Velocity),
        BitConverter.GetBytes(Current), BitConverter.GetBytes(Acceleration), BitConverter.GetBytes(Jerk));

      // little into big endian
      for (int i = 1; i <= 5; ++i)
        Array.Reverse(bytes, i * 4, 4);

      return bytes;
    }
  }
}
