using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selvinex.Common;

namespace Selvinex.SMP
{
    namespace Legacy
    {
        /// <summary>
        /// Abstract base class for configuration parameters providing a discrete set of keys and values.
        /// </summary>
        public abstract class KeyParameter : ConfigurationParameter, INumericValue
        {
            #region Properties

            /// <summary>
            /// An array of possible values of the parameter
            /// </summary>
            public KeyParameterValueKey[] Keys { get; protected set; }

            #endregion

            #region Features

            /// <summary>
            /// The expected data length
            /// </summary>
            abstract protected int Length { get; }

            /// <summary>
            /// The parameter's value as text
            /// </summary>
            override public string Text
            {
                get
                {
                    // If Number matches no key, Find returns null and reading Text throws; check
                    // Validity first.
                    return Array.Find(Keys, i => i.Number == Number).Text;
                }
                set
                {
                    // Key text is matched without regard to case; any other text is parsed as a
                    // plain decimal number, so an unknown word throws FormatException.
                    if (Array.Exists(Keys, i => i.Text.Equals(value, StringComparison.InvariantCultureIgnoreCase)))
                        Number = Array.Find(Keys, i => i.Text.Equals(value, StringComparison.InvariantCultureIgnoreCase)).Number;
                    else
                        Number = Decimal.Parse(value);
                }
            }

            /// <summary>
            /// The parameter data validity, which indicates whether the stored data can be translated into a value
            /// </summary>
            override public ConfigurationParameterDataValidity Validity
            {
                get
                {
                    if (Data == null) return ConfigurationParameterDataValidity.NoData;
                    // Data longer or shorter than Length is rejected before Number is read, so
                    // Number never touches an empty or short array here.
                    if (Data.Length != Length) return ConfigurationParameterDataValidity.WrongLength;
                    // A value of the right length that is not among the keys is reported invalid
                    // rather than shown.
                    if (!Array.Exists(Keys, i => i.Number == Number)) return ConfigurationParameterDataValidity.InvalidValue;
                    return ConfigurationParameterDataValidity.Ok;
                }
            }

            /// <summary>
            /// The numeric value of the parameter
            /// </summary>
            abstract public decimal Number { get; set; }

            #endregion

            #region Functions

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="type">Data domain code</param>
            /// <param name="code">Parameter business code</param>
            /// <param name="read">Access level needed for reading</param>
            /// <param name="write">Access level needed for writing</param>
            /// <param name="group">Group of the parameter</param>
            /// <param name="items">Array of items to gather the keys from</param>
            protected KeyParameter(SmpDataType type, SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group, Enum[] items) :
                base(type, code, read, write, group)
            {
                // Each key holds the numeric enum value and its localized text, in the order given
                // by items.
                List<KeyParameterValueKey> table = new List<KeyParameterValueKey>();
                foreach (Enum item in items)
                    table.Add(new KeyParameterValueKey(Convert.ToDecimal(item), Localizer.GetString(item)));
                Keys = table.ToArray();
            }

            /// <summary>
            /// Clone function
            /// </summary>
            /// <returns>A clone of the parameter</returns>
            override protected ConfigurationParameter CloneConfigurationParameter()
            {
                // The keys are copied one by one, so editing the clone's key table never changes
                // the source table.
                KeyParameter clone = CloneKeyParameter();
                List<KeyParameterValueKey> keys = new List<KeyParameterValueKey>();
                foreach (KeyParameterValueKey i in Keys)
                    keys.Add(new KeyParameterValueKey(i.Number, i.Text));
                clone.Keys = keys.ToArray();
                return clone;
            }

            /// <summary>
            /// Clone function for child classes
            /// </summary>
            /// <returns>A clone of the parameter</returns>
            abstract protected KeyParameter CloneKeyParameter();

            #endregion
        }

        /// <summary>
        /// Configuration parameter providing a discrete set of numeric values from SmpErrorCode
        /// </summary>
        public class ParameterUInt8Error : KeyParameter
        {
            #region Features

            /// <summary>
            /// The expected data length
            /// </summary>
            override protected int Length { get { return 1; } }

            /// <summary>
            /// The parameter's value storage text
            /// </summary>
            override public string Storage { get { return Number.ToString(); } }

            /// <summary>
            /// The numeric value of the parameter
            /// </summary>
            override public decimal Number
            {
                get
                {
                    // Only the first byte is read, so this expects Data to hold at least one byte.
                    return Data[0];
                }
                set
                {
                    // Convert.ToByte rounds and throws OverflowException outside 0 to 255, so
                    // error codes above one byte cannot be stored.
                    Data = new byte[] { Convert.ToByte(value) };
                }
            }

            #endregion

            #region Functions

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="code">Parameter business code</param>
            /// <param name="read">Access level needed for reading</param>
            /// <param name="write">Access level needed for writing</param>
            /// <param name="group">Group of the parameter</param>
            public ParameterUInt8Error(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) :
                base(SmpDataType.DT_UINT8, code, read, write, group, new Enum[] { })
            {
                // The base gets an empty item list and the keys are then built from every
                // SmpErrorCode value, using the enum names rather than localized text.
                List<KeyParameterValueKey> errors = new List<KeyParameterValueKey>();
                foreach (SmpErrorCode error in Enum.GetValues(typeof(SmpErrorCode)))
                    errors.Add(new KeyParameterValueKey(Convert.ToDecimal(error), error.ToString()));
                Keys = errors.ToArray();
            }

            /// <summary>
            /// Clone function for child classes
            /// </summary>
            /// <returns>A clone of the parameter</returns>
            override protected KeyParameter CloneKeyParameter()
            {
                // The clone rebuilds the same key table from the enum, and the base clone then
                // replaces it with a copy of this instance's keys.
                return new ParameterUInt8Error(Code, Read, Write, Group);
            }

            #endregion
        }

        /// <summary>
        /// Configuration parameter carrying a 32 bit unsigned value
        /// </summary>
        public class ParameterUInt32 : ConfigurationParameter, INumericValue
        {
            #region Properties

            /// <summary>
            /// Unsigned 32 bit integer value
            /// </summary>
            public UInt32 Value
            {
                get
                {
                    // BitConverter uses machine byte order, which on Windows is little-endian, so
                    // the first byte is the lowest.
                    return BitConverter.ToUInt32(Data, 0);
                }
                set
                {
                    Data = BitConverter.GetBytes(value);
                }
            }

            #endregion

            #region Features

            /// <summary>
            /// The parameter's value as text
            /// </summary>
            override public string Text
            {
                get
                {
                    return Value.ToString();
                }
                set
                {
                    // Parse throws on negative numbers, on numbers above UInt32.MaxValue and on
                    // non-numeric text.
                    Value = UInt32.Parse(value);
                }
            }

            /// <summary>
            /// The parameter data validity, which indicates whether the stored data can be translated into a value
            /// </summary>
            override public ConfigurationParameterDataValidity Validity
            {
                get
                {
                    if (Data == null) return ConfigurationParameterDataValidity.NoData;
                    // Only exactly four bytes count as valid; Value would accept longer data and
                    // read just the first four.
                    if (Data.Length != 4) return ConfigurationParameterDataValidity.WrongLength;
                    return ConfigurationParameterDataValidity.Ok;
                }
            }

            /// <summary>
            /// The numeric value of the parameter
            /// </summary>
            public decimal Number { get { return Value; } set { Value = Convert.ToUInt32(value); } }

            #endregion

            #region Functions

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="code">Parameter business code</param>
            /// <param name="read">Access level needed for reading</param>
            /// <param name="write">Access level needed for writing</param>
            /// <param name="group">Group of the parameter</param>
            public ParameterUInt32(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) :
                base(SmpDataType.DT_UINT32, code, read, write, group)
            {
            }

            /// <summary>
            /// Clone function for child classes
            /// </summary>
            /// <returns>A clone of the parameter</returns>
            override protected ConfigurationParameter CloneConfigurationParameter()
            {
                // Only the parameter's identity is copied; Data is handled by the base clone, if
                // at all.
                return new ParameterUInt32(Code, Read, Write, Group);
            }

            #endregion
        }

        /// <summary>
        /// A specialization of a 32 bit unsigned integer configuration parameter holding time in hours, minutes and seconds
        /// </summary>
        public class ParameterUInt32Time : ParameterUInt32
        {
            #region Properties

            /// <summary>
            /// The hours part of the time
            /// </summary>
            public int Hours { get { return Data[1]; } }

            /// <summary>
            /// The minutes part of the time
            /// </summary>
            public int Minutes { get { return Data[2]; } }

            /// <summary>
            /// The seconds part of the time
            /// </summary>
            public int Seconds { get { return Data[3]; } }

            /// <summary>
            /// A time value
            /// </summary>
            public TimeSpan Time { get { return new TimeSpan(Hours, Minutes, Seconds); } set { Value = (UInt32)((value.Hours << 8) | (value.Minutes << 16) | (value.Seconds << 24)); } }

            #endregion

            #region Features

            /// <summary>
            /// The parameter data validity, which indicates whether the stored data can be translated into a value
            /// </summary>
            override public ConfigurationParameterDataValidity Validity
            {
                get
                {
                    // Length is checked first so Hours, Minutes and Seconds never index past a
                    // short array.
                    if (base.Validity != ConfigurationParameterDataValidity.Ok) return base.Validity;
                    // Each byte can hold up to 255, so values such as 30 hours or 70 minutes can
                    // be stored yet are rejected here.
                    if (!Utils.IsValidTime(Hours, Minutes, Seconds)) return ConfigurationParameterDataValidity.InvalidValue;
                    return ConfigurationParameterDataValidity.Ok;
                }
            }

            /// <summary>
            /// The parameter's value storage text
            /// </summary>
            override public string Storage { get { return base.Text; } set { base.Text = value; } }

            /// <summary>
            /// The parameter's value as text
            /// </summary>
            override public string Text
            {
                get
                {
                    // Format "c" gives hh:mm:ss; for 1 h 2 min 3 s that is "01:02:03".
                    return Time.ToString("c");
                }
                set
                {
                    // Hours go into byte 1, minutes into byte 2 and seconds into byte 3, with byte
                    // 0 kept at zero; 1:02:03 becomes 0x03020100. Days of the span are dropped.
                    Time = TimeSpan.Parse(value);
                }
            }

            #endregion

            #region Functions

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="code">Parameter business code</param>
            /// <param name="read">Access level needed for reading</param>
            /// <param name="write">Access level needed for writing</param>
            /// <param name="group">Group of the parameter</param>
            public ParameterUInt32Time(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(code, read, write, group)
            {
            }

            /// <summary>
            /// Clone function for child classes
            /// </summary>
            /// <returns>A clone of the parameter</returns>
            override protected ConfigurationParameter CloneConfigurationParameter()
            {
                // Only the parameter's identity is copied; Data is handled by the base clone, if
                // at all.
                return new ParameterUInt32Time(Code, Read, Write, Group);
            }

            #endregion
        }
    }
}
