/*
 * Stores an unsigned 16-bit number in two bytes and builds hex and version display variants on it.
 * The subclasses reuse Value and Validity, override Text for display and send Storage to the base
 * decimal Text. Saved data therefore always holds the plain number, while users see the formatted
 * one.
 */
using System;
using System.Globalization;

namespace Selvinex.SMP.Legacy
{
    public class ParameterUInt16 : ConfigurationParameter, INumericValue
    {
        public ushort Value
        {
            get
            {
                return BitConverter.ToUInt16(Data, 0);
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
                // ushort.Parse throws OverflowException for negative values and for values above
                // 65535.
                Value = ushort.Parse(value);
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
                Value = Convert.ToUInt16(value);
            }
        }

        public ParameterUInt16(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(SmpDataType.DT_UINT16, code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt16(Code, Read, Write, Group);
        }
    }

    public class ParameterUInt16Hex : ParameterUInt16
    {
        public override string Text
        {
            get
            {
                // Always four hex digits, so 255 shows as "0x00FF".
                return string.Format("0x{0:X4}", Value);
            }
            set
            {
                // NumberStyles.HexNumber accepts no prefix, so "0x" is stripped first and bare
                // digits such as "FF" also parse; an uppercase "0X" is not stripped and makes the
                // parse throw FormatException.
                Value = ushort.Parse(value.Replace("0x", string.Empty), NumberStyles.HexNumber);
            }
        }

        public override string Storage
        {
            get
            {
                // Saves the decimal form, so a value shown as 0x00FF is stored as "255".
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public ParameterUInt16Hex(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt16Hex(Code, Read, Write, Group);
        }
    }

    public class ParameterUInt16Version : ParameterUInt16
    {
        public override string Text
        {
            get
            {
                return Smp.FormatVersion(Value);
            }
            set
            {
                var version = Version.Parse(value);

                // Packs the version as Major * 100 + Minor, so "1.2" becomes 102 and "3.15"
                // becomes 315. Version.Parse needs at least two parts, and a result above 65535
                // throws OverflowException.
                Value = Convert.ToUInt16(version.Major * 100 + version.Minor);
            }
        }

        public override string Storage
        {
            get
            {
                // Saves the packed number, so version 1.2 is stored as "102".
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public ParameterUInt16Version(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt16Version(Code, Read, Write, Group);
        }
    }
}
