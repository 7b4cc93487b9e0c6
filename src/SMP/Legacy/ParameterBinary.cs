/*
 * Holds raw bytes of any length and shows them as hyphen-separated hex pairs such as "0A-FF-10".
 * Text is turned back into bytes through Bytes.Parse. Any non-null data is valid.
 */
using System;
using Selvinex.Common;

namespace Selvinex.SMP.Legacy
{
    public class ParameterBinary : ConfigurationParameter
    {
        public override string Text
        {
            get
            {
                // An empty array gives an empty string, while null data makes
                // BitConverter.ToString throw ArgumentNullException.
                return BitConverter.ToString(Data);
            }
            set
            {
                Data = Bytes.Parse(value);
            }
        }

        public override ConfigurationParameterDataValidity Validity
        {
            get
            {
                if (Data == null)
                    return ConfigurationParameterDataValidity.NoData;

                return ConfigurationParameterDataValidity.Ok;
            }
        }

        public ParameterBinary(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(SmpDataType.DT_BINARY, code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterBinary(Code, Read, Write, Group);
        }
    }
}
