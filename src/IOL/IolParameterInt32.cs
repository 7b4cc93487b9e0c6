/*
 * Holds a signed 32-bit parameter as four bytes, most significant first, and converts it to a
 * double and to decimal text.
 */
using Selvinex.Common;

using System;

namespace Selvinex.IOL {
  public class IolParameterInt32 : IolParameterNumeric {
    public int Origin {
      get {
        // A reversed copy feeds BitConverter, so -2 stored as FF-FF-FF-FE reads back as -2 and
        // Data is not reordered.
        var bytes = Data.Clone() as byte[];

        Array.Reverse(bytes);

        return BitConverter.ToInt32(bytes, 0);
      }
      set {
        Data = BitConverter.GetBytes(value);

        Array.Reverse(Data);
      }
    }

    /// <summary>
    /// Convert.ToInt32 rounds to the nearest integer with halves to even (2.5 gives 2) and throws
    /// OverflowException outside the int range.
    /// </summary>
    public override double Numeric { get => Origin; set => Origin = Convert.ToInt32(value); }

    public override string Type => Localizer.GetString(IolParameterType.Type32BitSignedInteger);

    public override IolParameterValidity Validity {
      get {
        if(Data == null) {
          return IolParameterValidity.NoData;
        }

        return Data.Length != 4 ? IolParameterValidity.WrongLength : IolParameterValidity.Ok;
      }
    }

    public override string Value {
      get => Origin.ToString();
      set => Origin = int.Parse(value);
    }

    public IolParameterInt32(IolIsduCode code, string unit, bool write, IolParameterGroup group) : base(code, unit, write, group) { }

    protected override IolParameter CloneParameter() => new IolParameterInt32(Code, Unit, Writable, Group);
  }
}
