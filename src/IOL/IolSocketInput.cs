/*
 * Decodes the eight-byte cyclic status frame from the gripper into a state, flags and a position,
 * and builds a localized summary line. The array passed in is kept, not copied, so later changes
 * to it show through.
 */
using Selvinex.Common;

using System;
using System.Text;

namespace Selvinex.IOL {
  public class IolSocketInput {
    public const byte DATA_LENGTH = 8;

    /// <summary>
    /// Layout: byte 0 holds the state in bits 0-1 and status flags in bits 3-7, byte 1 holds eight
    /// workpiece flags, byte 2 holds two switch flags, and bytes 4-7 hold the position float, most
    /// significant first.
    /// </summary>
    private readonly byte[] data;

    public float Position {
      get {
        var bytes = Bytes.Extract(data, 4, 4);

        // Reversing the extracted bytes puts them into BitConverter's little-endian order.
        Array.Reverse(bytes);

        return BitConverter.ToSingle(bytes, 0);
      }
    }

    /// <summary>
    /// Example: byte 0 = 0x9B gives state 3 with Release, CommandSuccess and IsReferenced set; bit
    /// 2 is not read.
    /// </summary>
    public IolCyclicState State => (IolCyclicState) (data[0] & 0x3);

    public bool Release => (data[0] & 0x80) != 0;

    public bool MoveBlocked => (data[0] & 0x40) != 0;

    public bool EndStop => (data[0] & 0x20) != 0;

    public bool CommandSuccess => (data[0] & 0x10) != 0;

    public bool IsReferenced => (data[0] & 0x8) != 0;

    public bool HwSwitch1 => (data[2] & 0x1) != 0;

    public bool HwSwitch2 => (data[2] & 0x2) != 0;

    /// <summary>
    /// Bits 0 to 7 of byte 1 map to workpieces 1 to 8.
    /// </summary>
    public bool Workpiece1 => (data[1] & 0x1) != 0;

    public bool Workpiece2 => (data[1] & 0x2) != 0;

    public bool Workpiece3 => (data[1] & 0x4) != 0;

    public bool Workpiece4 => (data[1] & 0x8) != 0;

    public bool Workpiece5 => (data[1] & 0x10) != 0;

    public bool Workpiece6 => (data[1] & 0x20) != 0;

    public bool Workpiece7 => (data[1] & 0x40) != 0;

    public bool Workpiece8 => (data[1] & 0x80) != 0;

    public string Text {
      get {
        // The position is printed with up to three decimals, so 12.3456 shows as 12.346. Each set
        // flag follows, comma-separated, in a fixed order.
        var sb = new StringBuilder($"{State.GetString()}, {Position.ToString("0.###")} {Localizer.TEXT_UNIT_MILLI_METRE.GetString()}");

        if(Release) {
          sb.Append($", {IolSocketState.InputRelease.GetString()}");
        }

        if(MoveBlocked) {
          sb.Append($", {IolSocketState.InputMoveBlocked.GetString()}");
        }

        if(EndStop) {
          sb.Append($", {IolSocketState.InputEndStop.GetString()}");
        }

        if(CommandSuccess) {
          sb.Append($", {IolSocketState.InputCommandSuccess.GetString()}");
        }

        if(IsReferenced) {
          sb.Append($", {IolSocketState.InputReferenced.GetString()}");
        }

        if(HwSwitch1) {
          sb.Append($", {IolSocketState.InputHwSwitch1.GetString()}");
        }

        if(HwSwitch2) {
          sb.Append($", {IolSocketState.InputHwSwitch2.GetString()}");
        }

        if(Workpiece1) {
          sb.Append($", {IolSocketState.InputWorkpiece1.GetString()}");
        }

        if(Workpiece2) {
          sb.Append($", {IolSocketState.InputWorkpiece2.GetString()}");
        }

        if(Workpiece3) {
          sb.Append($", {IolSocketState.InputWorkpiece3.GetString()}");
        }

        if(Workpiece4) {
          sb.Append($", {IolSocketState.InputWorkpiece4.GetString()}");
        }

        if(Workpiece5) {
          sb.Append($", {IolSocketState.InputWorkpiece5.GetString()}");
        }

        if(Workpiece6) {
          sb.Append($", {IolSocketState.InputWorkpiece6.GetString()}");
        }

        if(Workpiece7) {
          sb.Append($", {IolSocketState.InputWorkpiece7.GetString()}");
        }

        if(Workpiece8) {
          sb.Append($", {IolSocketState.InputWorkpiece8.GetString()}");
        }

        return sb.ToString();
      }
    }

    public IolSocketInput(byte[] data) => this.data = data;

    /// <summary>
    /// Gives hex bytes separated by dashes, such as 01-00-00-00-41-20-00-00.
    /// </summary>
    public override string ToString() => BitConverter.ToString(data);
  }
}
