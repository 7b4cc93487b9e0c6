using System;
using System.Globalization;
using Selvinex.Common;

namespace Selvinex.SMP.Legacy
{
  /// <summary>
  /// Parameter whose Data holds a 4-byte single-precision float.
  /// </summary>
  public class ParameterFloat32 : ConfigurationParameter, INumericValue
  {
    public int Decimals { get; private set; }

    public float Value
    {
      get
      {
        return BitConverter.ToSingle(Data, 0);
      }
      set
      {
        Data = BitConverter.GetBytes(value);
      }
    }

    public override string Text
    {
      get
      {
        // Rounding to six places hides float noise before formatting. Decimals > 0 gives fixed
        // digits (2 turns 1.23456 into "1.23"), 0 a whole number, negative the default float
        // format.
        var value = (float)Utils.RoundDouble(Value, 6);

        if (Decimals > 0)
        {
          return value.ToString("0." + new string('0', Decimals));
        }
        else if (Decimals == 0)
        {
          return value.ToString("0");
        }

        return value.ToString();
      }
      set
      {
        // Text parses with the current culture; Storage below uses the invariant culture and
        // always six decimals, e.g. 1.5 becomes "1.500000".
        Value = float.Parse(value);
      }
    }

    public override ConfigurationParameterDataValidity Validity
    {
      get
      {
        if (Data == null)
        {
          return ConfigurationParameterDataValidity.NoData;
        }
        else if (Data.Length != 4)
        {
          return ConfigurationParameterDataValidity.WrongLength;
        }
        else if (float.IsNaN(Value) || float.IsInfinity(Value) || float.IsPositiveInfinity(Value) || float.IsNegativeInfinity(Value))
        {
          return ConfigurationParameterDataValidity.InvalidValue;
        }

        return ConfigurationParameterDataValidity.Ok;
      }
    }

    public override string Storage
    {
      get
      {
        return Value.ToString("0.000000", CultureInfo.InvariantCulture);
      }
      set
      {
        Value = float.Parse(value, CultureInfo.InvariantCulture);
      }
    }

    public decimal Number
    {
      get
      {
        return Convert.ToDecimal(Value);
      }
      set
      {
        Value = Convert.ToSingle(value);
      }
    }

    public ParameterFloat32(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group, int decimals) :
      base(SmpDataType.DT_FLOAT, code, read, write, group)
    {
      Decimals = decimals;
    }

    /// <summary>
    /// A value of -1 selects the unformatted output in Text.
    /// </summary>
    public ParameterFloat32(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) :
      this(code, read, write, group, -1)
    {
    }

    protected override ConfigurationParameter CloneConfigurationParameter()
    {
      return new ParameterFloat32(Code, Read, Write, Group) { Decimals = Decimals };
    }
  }
}
