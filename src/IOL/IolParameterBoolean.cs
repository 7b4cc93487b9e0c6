/*
 * Holds a one-byte flag parameter with no unit. Numeric maps it to 0 or 1, and Value maps it to
 * the localized words for false and true.
 */
using Selvinex.Common;

using System;

namespace Selvinex.IOL {
  public class IolParameterBoolean : IolParameterNumeric {
    public bool Origin {
      // Any nonzero first byte reads as true, and Data must hold at least one byte.
      get => Convert.ToBoolean(Data[0]);
      set => Data = new byte[] { Convert.ToByte(value) };
    }

    /// <summary>
    /// Any nonzero double sets true, so 0.5 stores the byte 1.
    /// </summary>
    public override double Numeric { get => Convert.ToDouble(Origin); set => Origin = Convert.ToBoolean(value); }

    public override string Type => Localizer.GetString(IolParameterType.TypeBooleanValue);

    public override IolParameterValidity Validity {
      get {
        if(Data == null) {
          return IolParameterValidity.NoData;
        }

        return Data.Length != 1 ? IolParameterValidity.WrongLength : IolParameterValidity.Ok;
      }
    }

    public override string Value {
      get => Localizer.GetBooleanString(Origin);
      set {
        // Text is matched against the localized words, ignoring case; any other text throws
        // FormatException.
        if(value.Equals(Localizer.GetBooleanString(false), StringComparison.InvariantCultureIgnoreCase)) {
          Origin = false;
        }
        else if(value.Equals(Localizer.GetBooleanString(true), StringComparison.InvariantCultureIgnoreCase)) {
          Origin = true;
        }
        else throw new FormatException();
      }
    }

    public IolParameterBoolean(IolIsduCode code, bool write, IolParameterGroup group) : base(code, string.Empty, write, group) { }

    protected override IolParameter CloneParameter() => new IolParameterBoolean(Code, Writable, Group);
  }
}
