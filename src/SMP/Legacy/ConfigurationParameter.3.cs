using System;
using System.Data;
using System.Globalization;

using Selvinex.Common;

namespace Selvinex.SMP.Legacy
{
    /// <summary>Parameters used to view and edit SMP protocol devices' configurations.</summary>
    public abstract class ConfigurationParameter
    {
        /// <summary>A string representation of the parameter's value property.</summary>
        public abstract string Text { get; set; }
        /// <summary>A string representation of the parameter data's validity.</summary>
        public abstract ConfigurationParameterDataValidity Validity { get; }
        /// <summary>Creates a clean instance of a sub class.</summary>
        /// <remarks>The sub class needs to implement this itself, since only it knows about the parameter type.</remarks>
        protected abstract ConfigurationParameter CloneConfigurationParameter();

        public SmpDataType Type { get; private set; }
        public SmpAdiParamCode Code { get; private set; }

        public SmpUserType Read { get; private set; }
        public SmpUserType Write { get; private set; }
        public Enum Group { get; private set; }

        /// <summary>The parameter's devices internal representation of its value.</summary>
        public Byte[] Data { get; set; }
        /// <summary>An additonal storage for data in this parameter.</summary>
        /// <remarks>This is a workaround for the old way we read the config in the pocket programmer.
        /// You should not change this with new development, instead take a look at the <see cref="Storage"/> member.</remarks>
        public Object Tag { get; set; }
        /// <summary>A string representation of the parameter's value property.</summary>
        /// <remarks>Is used internally when saving Configuration files.
        /// Although it could be different to setting the <see cref="Text"/> property in some circumstances
        /// it is usually the same and used by default.</remarks>
        public virtual String Storage { get { return Text; } set { Text = value; } }

        /// <param name="type">The data type this parameter uses for communication. This can be viewed as data type "override" for the code.</param>
        /// <param name="code">The SMP adapter interface parameter code. This is used to decided by default which data type this parameter uses for communication.</param>
        /// <param name="read">The SMP user level this parameter value can be read with.</param>
        /// <param name="write">The SMP user level this parameter value can be written with.</param>
        /// <param name="group">An enumeration member to filter parameters with.</param>
        protected ConfigurationParameter(SmpDataType type, SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group)
        {
            Type = type;
            Code = code;
            Read = read;
            Write = write;
            Group = group;
        }

        public override string ToString()
        {
            // An invalid value is shown as the localized validity text, so Text is never read on
            // missing or mis-sized data.
            if (Validity != ConfigurationParameterDataValidity.Ok)
                return Localizer.GetString(Validity);
            return Text;
        }

        public ConfigurationParameter Clone()
        {
            ConfigurationParameter clone = CloneConfigurationParameter();
            // Data is copied, so a clone and the original never share one byte array; Tag is not
            // carried over to the clone.
            if (Data != null)
                clone.Data = (Byte[])Data.Clone();
            return clone;
        }
    }

    /// <remarks><see cref="Storage"/> is correctly implemented and uses the default implementation.</remarks>
    public class ParameterUInt8 : ConfigurationParameter, INumericValue
    {
        /// <summary>
        /// Reading Value with null or empty Data throws; check Validity first. Setting it always
        /// replaces Data with a new one-byte array.
        /// </summary>
        public Byte Value { get { return Data[0]; } set { Data = new Byte[] { value }; } }
        /// <summary>
        /// Parsing uses the current culture and throws on text that is not a number from 0 to 255.
        /// </summary>
        public override String Text { get { return Value.ToString(); } set { Value = Byte.Parse(value); } }
        public override ConfigurationParameterDataValidity Validity { get { if (Data == null) return ConfigurationParameterDataValidity.NoData; if (Data.Length != 1) return ConfigurationParameterDataValidity.WrongLength; return ConfigurationParameterDataValidity.Ok; } }

        /// <summary>
        /// Convert.ToByte rounds fractional numbers and throws outside 0 to 255.
        /// </summary>
        public Decimal Number { get { return Value; } set { Value = Convert.ToByte(value); } }

        public ParameterUInt8(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group)
            : base(SmpDataType.DT_UINT8, code, read, write, group)
        { }
        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt8(Code, Read, Write, Group);
        }
    }

    /// <remarks><see cref="Storage"/> is correctly implemented and uses the default implementation.</remarks>
    public class ParameterUInt64 : ConfigurationParameter, INumericValue
    {
        /// <summary>
        /// Only the first eight bytes are read in the machine's byte order; shorter Data throws.
        /// </summary>
        public UInt64 Value { get { return BitConverter.ToUInt64(Data, 0); } set { Data = BitConverter.GetBytes(value); } }
        public override String Text { get { return Value.ToString(); } set { Value = UInt64.Parse(value); } }
        public override ConfigurationParameterDataValidity Validity { get { if (Data == null) return ConfigurationParameterDataValidity.NoData; if (Data.Length != 8) return ConfigurationParameterDataValidity.WrongLength; return ConfigurationParameterDataValidity.Ok; } }

        /// <summary>
        /// Every UInt64 fits in Decimal, so reading never loses precision; setting rounds fractions
        /// and throws for negative numbers.
        /// </summary>
        public Decimal Number { get { return Value; } set { Value = Convert.ToUInt64(value); } }

        public ParameterUInt64(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group)
            : base(SmpDataType.DT_UINT64, code, read, write, group)
        { }
        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt64(Code, Read, Write, Group);
        }
    }

    /// <remarks><see cref="Storage"/> overrides the default behaviour and uses <see cref="Text"/> directly.</remarks>
    public class ParameterUInt64Hex : ParameterUInt64
    {
        public override String Text
        {
            // Always shows sixteen hex digits with a 0x prefix, e.g. 255 becomes
            // 0x00000000000000FF.
            get { return String.Format("0x{0:X16}", Value); }
            // Every 0x is removed before parsing, so text with or without the prefix is accepted.
            set { Value = UInt64.Parse(value.Replace("0x", String.Empty), NumberStyles.HexNumber); }
        }
        /// <summary>
        /// Configuration files keep the plain decimal text of the base class, while display and
        /// editing use hex.
        /// </summary>
        public override String Storage { get { return base.Text; } set { base.Text = value; } }

        public ParameterUInt64Hex(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group)
            : base(code, read, write, group)
        { }
        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt64Hex(Code, Read, Write, Group);
        }
    }
}
