/*
 * Holds a 4-byte float parameter stored most significant byte first. It is exposed as Origin, as a
 * double through Numeric, and as text with a configured number of decimals, and Validity rejects
 * missing data, a wrong length and non-finite values.
 */
using Selvinex.Common;

using System;

namespace Selvinex.IOL {
  public class IolParameterFloat32 : IolParameterNumeric {
    public int Decimals { get; private set; }

    public float Origin {
      get {
        // A copy is reversed into BitConverter's little-endian order so Data keeps its own order;
        // a null Data makes Clone throw here.
        var bytes = Data.Clone() as byte[];

        Array.Reverse(bytes);

        return BitConverter.ToSingle(bytes, 0);
      }
      set {
        Data = BitConverter.GetBytes(value);

        Array.Reverse(Data);
      }
    }

    /// <summary>
    /// Convert.ToSingle narrows the double, so precision beyond float is lost.
    /// </summary>
    public override double Numeric { get => Origin; set => Origin = Convert.ToSingle(value); }

    public override string Type => Localizer.GetString(IolParameterType.TypeFloatingPointNumber);

    public override IolParameterValidity Validity {
      get {
        if(Data == null) {
          return IolParameterValidity.NoData;
        }
        else if(Data.Length != 4) {
          return IolParameterValidity.WrongLength;
        }
        else if(float.IsNaN(Origin) || float.IsInfinity(Origin) || float.IsPositiveInfinity(Origin) || float.IsNegativeInfinity(Origin)) {
          return IolParameterValidity.InvalidValue;
        }
        else {
          return IolParameterValidity.Ok;
        }
      }
    }

    public override string Value {
      get {
        var value = (float) Utils.RoundDouble(Origin, 6);

        // With Decimals 2 the format is 0.##, so 3.14159 shows as 3.14 and 2.5 as 2.5; Decimals 0
        // shows 3, and a negative count falls back to the default format.
        if(Decimals > 0) {
          return value.ToString("0." + new string('#', Decimals));
        }
        else if(Decimals == 0) {
          return value.ToString("0");
        }
        else {
          return value.ToString();
        }
      }
      set => Origin = float.Parse(value);
    }

    public IolParameterFloat32(IolIsduCode code, string unit, bool write, IolParameterGroup group, int decimals) : base(code, unit, write, group) => Decimals = decimals;

    protected override IolParameter CloneParameter() => new IolParameterFloat32(Code, Unit, Writable, Group, Decimals);
  }
}
