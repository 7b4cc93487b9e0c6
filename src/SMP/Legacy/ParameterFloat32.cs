/*
 * Wraps a four-byte single-precision number with a display precision chosen at construction. Text
 * formats the value for people in the current culture with Decimals fixed places. Storage always
 * writes six places in the invariant culture, so saved values read back the same on any machine.
 * Validity rejects a wrong length and NaN or infinite values.
 */
using System;
using Selvinex.Common;
using System.Globalization;

namespace Selvinex.SMP.Legacy
{
    public class ParameterFloat32 : ConfigurationParameter, INumericValue
    {
        /// <summary>
        /// Number of fixed decimal places used by Text: 0 means whole numbers, and a negative value
        /// (the default -1) means the general float format.
        /// </summary>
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
                var value = (float)Utils.RoundDouble(Value, 6);

                if (Decimals > 0)
                {
                    // With Decimals 2, the format is "0.00", so 3.14159 shows as "3.14".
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
                Value = float.Parse(value);
            }
        }

        public override ConfigurationParameterDataValidity Validity
        {
            get
            {
                if (Data == null)
                    return ConfigurationParameterDataValidity.NoData;

                if (Data.Length != 4)
                    return ConfigurationParameterDataValidity.WrongLength;

                if (float.IsNaN(Value) || float.IsInfinity(Value) || float.IsPositiveInfinity(Value) || float.IsNegativeInfinity(Value))
                    return ConfigurationParameterDataValidity.InvalidValue;

                return ConfigurationParameterDataValidity.Ok;
            }
        }

        public override string Storage
        {
            get
            {
                // Six fixed places in the invariant culture, so 3.14159 is saved as "3.141590".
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
                // Convert.ToDecimal throws OverflowException for NaN, infinity or magnitudes
                // beyond the range of decimal.
                return Convert.ToDecimal(Value);
            }
            set
            {
                Value = Convert.ToSingle(value);
            }
        }

        public ParameterFloat32(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group, int decimals) : base(SmpDataType.DT_FLOAT, code, read, write, group)
        {
            Decimals = decimals;
        }

        public ParameterFloat32(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : this(code, read, write, group, -1)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            // The four-argument constructor sets Decimals to -1, so the initializer restores the
            // source's precision.
            return new ParameterFloat32(Code, Read, Write, Group)
            {
                Decimals = Decimals,
            };
        }
    }
}
