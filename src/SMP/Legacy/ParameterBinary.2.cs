using System;
using Selvinex.Common;

namespace Selvinex.SMP.Legacy
{
    public class ParameterBinary:
        ConfigurationParameter
    {
        public override String Text
        {
            // Shows Data as dash-separated hex pairs, e.g. bytes 0x1A, 0x02 give "1A-02".
            get { return BitConverter.ToString(Data); }
            set { Data = Bytes.Parse(value); }
        }

        public override ConfigurationParameterDataValidity Validity
        {
            get
            {
                // Only null counts as NoData; an empty array is Ok.
                if (Data == null)
                    return ConfigurationParameterDataValidity.NoData;
                else
                    return ConfigurationParameterDataValidity.Ok;
            }
        }

        public ParameterBinary(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group):
            base(SmpDataType.DT_BINARY, code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterBinary(Code, Read, Write, Group);
        }
    }
}
