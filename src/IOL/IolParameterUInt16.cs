/*
 * Holds an unsigned 16-bit parameter as two bytes, most significant first, with double and decimal
 * text views.
 */
using Selvinex.Common;

using System;

namespace Selvinex.IOL {
  public class IolParameterUInt16 : IolParameterNumeric {
    public ushort Origin {
      get {
        var bytes = Data.Clone() as byte[];

        // The copy of 03-E8 is reversed to E8-03, so BitConverter yields 1000 while Data keeps its
        // order.
        Array.Reverse(bytes);

        return BitConverter.ToUInt16(bytes, 0);
      }
      set {
        Data = BitConverter.GetBytes(value);

        Array.Reverse(Data);
      }
    }

    /// <summary>
    /// Convert.ToUInt16 throws OverflowException below 0 or above 65535 and rounds fractions with
    /// halves to even.
    /// </summary>
    public override double Numeric { get => Origin; set => Origin = Convert.ToUInt16(value); }

    public override string Type => Localizer.GetString(IolParameterType.Type16BitUnsignedInteger);

    public override IolParameterValidity Validity {
      get {
        if(Data == null) {
          return IolParameterValidity.NoData;
        }

        return Data.Length != 2 ? IolParameterValidity.WrongLength : IolParameterValidity.Ok;
      }
    }

    public override string Value {
      get => Origin.ToString();
      // ushort.Parse rejects text such as 70000 with OverflowException.
      set => Origin = ushort.Parse(value);
    }

    public IolParameterUInt16(IolIsduCode code, string unit, bool write, IolParameterGroup group) : base(code, unit, write, group) { }

    protected override IolParameter CloneParameter() => new IolParameterUInt16(Code, Unit, Writable, Group);
  }
}
