/*
 * Stores an unsigned 32-bit number in four bytes and reuses it for dates and times packed one
 * field per byte. The date and time subclasses read their fields as single bytes of Data and pack
 * them back by shifting into Value. They run the base presence and length check before their own
 * field check. Their Storage is the base decimal Text, so saved data holds the packed number.
 */
using System;
using System.Globalization;

namespace Selvinex.SMP.Legacy
{
    public class ParameterUInt32 : ConfigurationParameter, INumericValue
    {
        public uint Value
        {
            get
            {
                return BitConverter.ToUInt32(Data, 0);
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
                // uint.Parse uses the current culture and throws OverflowException for negative
                // values or values above 4294967295.
                Value = uint.Parse(value);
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
                Value = Convert.ToUInt32(value);
            }
        }

        public ParameterUInt32(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(SmpDataType.DT_UINT32, code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt32(Code, Read, Write, Group);
        }
    }

    public class ParameterUInt32Date : ParameterUInt32
    {
        public int Year
        {
            get
            {
                // On a little-endian machine, the setter's packing puts the century in Data[0] and
                // the year within the century in Data[1]. So year 1987 is stored as bytes 19 and
                // 87 and reads back as 19 * 100 + 87.
                return Data[0] * 100 + Data[1];
            }
        }

        public int Month
        {
            get
            {
                return Data[2];
            }
        }

        public int Day
        {
            get
            {
                return Data[3];
            }
        }

        public DateTime Date
        {
            get
            {
                // The DateTime constructor throws ArgumentOutOfRangeException for impossible
                // fields, so check Validity before reading Date.
                return new DateTime(Year, Month, Day);
            }
            set
            {
                // Each field gets its own byte: year / 100 in bits 0-7, year % 100 in bits 8-15,
                // month in bits 16-23 and day in bits 24-31. Any time of day is dropped through
                // value.Date.
                Value = Convert.ToUInt32((value.Date.Year / 100) | (value.Date.Year % 100) << 8 | (value.Date.Month) << 16 | (value.Date.Day) << 24);
            }
        }

        public override string Text
        {
            get
            {
                // Dots are literal in this custom format, so the output is day.month.four-digit
                // year in every culture.
                return Date.ToString("dd.MM.yyyy");
            }
            set
            {
                // Read in the same day.month.four-digit year form that the getter writes.
                Date = DateTime.ParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            }
        }

        public override ConfigurationParameterDataValidity Validity
        {
            get
            {
                // The base check runs first so that the byte reads below never see null or fewer
                // than four bytes.
                if (base.Validity != ConfigurationParameterDataValidity.Ok)
                    return base.Validity;

                if (!Selvinex.Common.Utils.IsValidDate(Year, Month, Day))
                    return ConfigurationParameterDataValidity.InvalidValue;

                return ConfigurationParameterDataValidity.Ok;
            }
        }

        public override string Storage
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public ParameterUInt32Date(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt32Date(Code, Read, Write, Group);
        }
    }

    public class ParameterUInt32Time : ParameterUInt32
    {
        public int Hours
        {
            get
            {
                // Hours, minutes and seconds sit in bytes 1 to 3, and byte 0 is left zero by the
                // setter.
                return Data[1];
            }
        }

        public int Minutes
        {
            get
            {
                return Data[2];
            }
        }

        public int Seconds
        {
            get
            {
                return Data[3];
            }
        }

        public TimeSpan Time
        {
            get
            {
                return new TimeSpan(Hours, Minutes, Seconds);
            }
            set
            {
                // Only the hours, minutes and seconds components are packed, so a days part of the
                // TimeSpan is not stored. For 13:45:30 the value is 13 << 8 | 45 << 16 | 30 << 24
                // = 506268928, which Storage saves as "506268928".
                Value = Convert.ToUInt32((value.Hours) << 8 | (value.Minutes) << 16 | (value.Seconds) << 24);
            }
        }

        public override string Text
        {
            get
            {
                // The "c" format gives hh:mm:ss when days are zero, for example "13:45:30".
                return Time.ToString("c");
            }
            set
            {
                Time = TimeSpan.Parse(value);
            }
        }

        public override ConfigurationParameterDataValidity Validity
        {
            get
            {
                if (base.Validity != ConfigurationParameterDataValidity.Ok)
                    return base.Validity;

                if (!Selvinex.Common.Utils.IsValidTime(Hours, Minutes, Seconds))
                    return ConfigurationParameterDataValidity.InvalidValue;

                return ConfigurationParameterDataValidity.Ok;
            }
        }

        public override string Storage
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public ParameterUInt32Time(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt32Time(Code, Read, Write, Group);
        }
    }
}
