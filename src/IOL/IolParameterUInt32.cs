/*
 * Holds an unsigned 32-bit parameter as four bytes, most significant first, readable as Origin, as
 * a double and as decimal text.
 */
using Selvinex.Common;

using System;

namespace Selvinex.IOL {
  public class IolParameterUInt32 : IolParameterNumeric {
    public uint Origin {
      get {
        var bytes = Data.Clone() as byte[];

        // Reversing a copy turns 00-00-03-E8 into BitConverter's order, giving 1000 without
        // touching Data.
        Array.Reverse(bytes);

        return BitConverter.ToUInt32(bytes, 0);
      }
      set {
        Data = BitConverter.GetBytes(value);

        Array.Reverse(Data);
      }
    }

    /// <summary>
    /// Negative doubles or values above uint.MaxValue make Convert.ToUInt32 throw
    /// OverflowException; fractions are rounded with halves to even.
    /// </summary>
    public override double Numeric { get => Origin; set => Origin = Convert.ToUInt32(value); }

    public override string Type => Localizer.GetString(IolParameterType.Type32BitUnsignedInteger);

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
      set => Origin = uint.Parse(value);
    }

    public IolParameterUInt32(IolIsduCode code, string unit, bool write, IolParameterGroup group) : base(code, unit, write, group) { }

    protected override IolParameter CloneParameter() => new IolParameterUInt32(Code, Unit, Writable, Group);
  }
}
