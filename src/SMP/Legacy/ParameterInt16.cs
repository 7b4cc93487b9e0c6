/*
 * Stores a signed 16-bit number in two bytes and shows and parses it as decimal text in the
 * current culture. Every two-byte pattern is a valid short, so Validity checks only presence and
 * length.
 */
using System;

namespace Selvinex.SMP.Legacy
{
    public class ParameterInt16 : ConfigurationParameter, INumericValue
    {
        public short Value
        {
            get
            {
                return BitConverter.ToInt16(Data, 0);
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
                return Value.ToString();
            }
            set
            {
                // short.Parse throws FormatException for non-numeric text and OverflowException
                // outside -32768 to 32767.
                Value = short.Parse(value);
            }
        }

        public override ConfigurationParameterDataValidity Validity
        {
            get
            {
                if (Data == null)
                    return ConfigurationParameterDataValidity.NoData;

                if (Data.Length != 2)
                    return ConfigurationParameterDataValidity.WrongLength;

                return ConfigurationParameterDataValidity.Ok;
            }
        }

        public decimal Number
        {
            get
            {
                return Value;
            }
            set
            {
                // Convert.ToInt16 rounds a fractional decimal to the nearest integer with halves
                // going to even, so 2.5 becomes 2; values out of range throw OverflowException.
                Value = Convert.ToInt16(value);
            }
        }

        public ParameterInt16(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(SmpDataType.DT_INT16, code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterInt16(Code, Read, Write, Group);
        }
    }
}
