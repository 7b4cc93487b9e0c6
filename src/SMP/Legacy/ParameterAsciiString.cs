/*
 * Stores a string parameter as the ASCII bytes of its text and turns those bytes back into text
 * for display. Any non-null data counts as valid, whatever its length.
 */
using System;
using System.Text;

namespace Selvinex.SMP.Legacy
{
    public class ParameterAsciiString : ConfigurationParameter
    {
        public override string Text
        {
            get
            {
                // Bytes above 127 decode as '?', and non-ASCII characters written through the
                // setter are stored as '?' too.
                return Encoding.ASCII.GetString(Data);
            }
            set
            {
                Data = Encoding.ASCII.GetBytes(value);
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

        public ParameterAsciiString(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(SmpDataType.DT_STRING, code, read, write, group)
        {

        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterAsciiString(Code, Read, Write, Group);
        }
    }
}
