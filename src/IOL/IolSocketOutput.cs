/*
 * Builds the eight-byte cyclic command frame for the gripper from settable fields, and a localized
 * summary of them.
 */
using Selvinex.Common;

using System;
using System.Text;

namespace Selvinex.IOL {
  public class IolSocketOutput {
    public IolCyclicCommand Command { get; set; }

    public IolGripMode GripMode { get; set; }

    public IolGripForce GripForce { get; set; }

    public IolGripWorkpiece Workpiece { get; set; }

    public float Position { get; set; }

    public bool Release { get; set; }

    public byte[] Data {
      get {
        // Byte 0 holds the command masked to bits 0-6, which leaves bit 7 free for Release. Byte 1
        // has bit 0 set for Inwards grip mode and the workpiece in bits 4-7. Byte 2 holds the force in
        // bits 0-2, byte 3 stays 0, and the position follows most significant first.
        var header = new byte[4];

        header[0] = (byte) ((byte) Command & 0x7F);

        if(Release) {
          header[0] += 0x80;
        }

        if(GripMode == IolGripMode.Inwards) {
          header[1]++;
        }

        header[1] += (byte) (((byte) Workpiece & 0xF) << 4);
        header[2] = (byte) ((byte) GripForce & 0x7);

        var position = BitConverter.GetBytes(Position);
        Array.Reverse(position);

        // Example: command 2 with Release, Inwards mode, workpiece 3, force 5 and position 10 gives
        // 82-31-05-00-41-20-00-00.
        return Bytes.Combine(new[] { header, position });
      }
    }

    public string Text {
      get {
        var sb = new StringBuilder($"{Command.GetString()}, {GripMode.GetString()}, {GripForce.GetString()}, {Workpiece.GetString()}, {Position.ToString("0.###")} {Localizer.TEXT_UNIT_MILLI_METRE.GetString()}");

        if(Release) {
          sb.Append($", {IolSocketState.OutputRelease.GetString()}");
        }

        return sb.ToString();
      }
    }

    public override string ToString() => BitConverter.ToString(Data);
  }
}
