/*
 * Holds one-byte parameters: a plain unsigned number, a hex-displayed variant, and an error code
 * labelled with the names of SmpErrorCode members. The plain and hex forms check only presence and
 * a length of one. The error form uses the shared key logic, so a byte matching no error code is
 * reported as InvalidValue and its Text is null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Selvinex.SMP.Legacy
{
    public class ParameterUInt8 : ConfigurationParameter, INumericValue
    {
        public byte Value
        {
            get
            {
                // Throws on null or empty data, so check Validity before reading.
                return Data[0];
            }
            set
            {
                Data = new byte[] { value };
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
                // byte.Parse throws OverflowException outside 0 to 255.
                Value = byte.Parse(value);
            }
        }

        public override ConfigurationParameterDataValidity Validity
        {
            get
            {
                if (Data == null)
                    return ConfigurationParameterDataValidity.NoData;

                if (Data.Length != 1)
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
                // Convert.ToByte rounds fractions and throws OverflowException outside 0 to 255.
                Value = Convert.ToByte(value);
            }
        }

        public ParameterUInt8(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(SmpDataType.DT_UINT8, code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt8(Code, Read, Write, Group);
        }
    }

    public class ParameterUInt8Error : KeyParameter
    {
        protected override int Length
        {
            get
            {
                return 1;
            }
        }

        public override string Storage
        {
            get
            {
                return Number.ToString();
            }
        }

        public override decimal Number
        {
            get
            {
                return Data[0];
            }
            set
            {
                Data = new byte[] { Convert.ToByte(value) };
            }
        }

        /// <summary>
        /// The base gets an empty item list, and the body builds Keys itself so that labels are
        /// enum member names rather than localized texts.
        /// </summary>
        public ParameterUInt8Error(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(SmpDataType.DT_UINT8, code, read, write, group, new Enum[] { })
        {
            var items = new List<KeyParameterValueKey>();

            foreach (SmpErrorCode item in Enum.GetValues(typeof(SmpErrorCode)))
            {
                // Each key pairs the member's numeric value with the name returned by ToString.
                items.Add(new KeyParameterValueKey(Convert.ToDecimal(item), item.ToString()));
            }

            Keys = items.ToArray();
        }

        protected override KeyParameter CloneKeyParameter()
        {
            return new ParameterUInt8Error(Code, Read, Write, Group);
        }
    }

    public class ParameterUInt8Hex : ParameterUInt8
    {
        public override string Text
        {
            get
            {
                // Always two hex digits, so 10 shows as "0x0A".
                return string.Format("0x{0:X2}", Value);
            }
            set
            {
                Value = byte.Parse(value.Replace("0x", string.Empty), NumberStyles.HexNumber);
            }
        }

        public override string Storage
        {
            get
            {
                // Saves the decimal form, so a value shown as "0x0A" is stored as "10".
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public ParameterUInt8Hex(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt8Hex(Code, Read, Write, Group);
        }
    }
}
