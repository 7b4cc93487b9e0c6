/*
 * Stores an unsigned 64-bit number in eight bytes and builds hex and MAC address variants on the
 * same Value. The hex variant shows sixteen hex digits and saves the decimal text. The MAC variant
 * keeps a six-byte hardware address in Data[2] to Data[7], shows it colon-separated and saves the
 * whole value as hex.
 */
using System;
using System.Globalization;
using System.Net.NetworkInformation;

namespace Selvinex.SMP.Legacy
{
    public class ParameterUInt64 : ConfigurationParameter, INumericValue
    {
        public ulong Value
        {
            get
            {
                return BitConverter.ToUInt64(Data, 0);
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
                // ulong.Parse uses the current culture and throws OverflowException for negative
                // values.
                Value = ulong.Parse(value);
            }
        }

        public override ConfigurationParameterDataValidity Validity
        {
            get
            {
                if (Data == null)
                    return ConfigurationParameterDataValidity.NoData;

                if (Data.Length != 8)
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
                // Convert.ToUInt64 rounds fractions and throws OverflowException for negative
                // values.
                Value = Convert.ToUInt64(value);
            }
        }

        public ParameterUInt64(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(SmpDataType.DT_UINT64, code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt64(Code, Read, Write, Group);
        }
    }

    public class ParameterUInt64Hex : ParameterUInt64
    {
        public override string Text
        {
            get
            {
                // Padded to sixteen hex digits, so 255 shows as "0x00000000000000FF".
                return string.Format("0x{0:X16}", Value);
            }
            set
            {
                Value = ulong.Parse(value.Replace("0x", string.Empty), NumberStyles.HexNumber);
            }
        }

        public override string Storage
        {
            get
            {
                // Saves the decimal form, so "0x00000000000000FF" is stored as "255".
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public ParameterUInt64Hex(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt64Hex(Code, Read, Write, Group);
        }
    }

    public class ParameterUInt64Mac : ParameterUInt64
    {
        public PhysicalAddress Mac
        {
            get
            {
                // Reads the address in reverse, from the top byte down; Data[0] and Data[1] are
                // not part of it.
                return new PhysicalAddress(new byte[] { Data[7], Data[6], Data[5], Data[4], Data[3], Data[2] });
            }
            set
            {
                // Assigns eight zero bytes through Value so that indexes 2 to 7 exist before the
                // loop and bytes 0 and 1 stay zero.
                Value = 0;

                for (int i = 0; i < 6; i++)
                {
                    // Address byte i goes to Data[7 - i], so bytes b0 to b5 land in Data[7] down
                    // to Data[2]. On a little-endian machine, Value then reads in hex as b0 b1 b2
                    // b3 b4 b5 00 00.
                    Data[7 - i] = value.GetAddressBytes()[i];
                }
            }
        }

        public override string Text
        {
            get
            {
                return string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", Data[7], Data[6], Data[5], Data[4], Data[3], Data[2]);
            }
            set
            {
                // PhysicalAddress.Parse takes hyphen-separated or bare hex digits, so the colons
                // used by the Text getter are removed first.
                Mac = PhysicalAddress.Parse(value.Replace(":", ""));
            }
        }

        public override string Storage
        {
            get
            {
                // Unlike the hex variant, this saves the full value as sixteen hex digits rather
                // than as decimal.
                return string.Format("0x{0:X16}", Value);
            }
            set
            {
                Value = ulong.Parse(value.Replace("0x", string.Empty), NumberStyles.HexNumber);
            }
        }

        public ParameterUInt64Mac(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt64Mac(Code, Read, Write, Group);
        }
    }
}
