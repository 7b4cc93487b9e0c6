/*
 * Byte parameter shown to the user in hexadecimal, while Storage keeps the base class text form.
 * Text prints two upper-case digits after 0x, so 10 becomes 0x0A, and it parses input with or
 * without that prefix. Cloning copies code, read, write and group.
 */
using System.Globalization;
using Selvinex.Wrapping;

namespace Selvinex.SMP.Legacy
{
    public class ParameterUInt8Hex : ParameterUInt8
    {
        #region PROPERTIES

        public override string Text
        {
            get { return string.Format("0x{0:X2}", Value); }
            set { Value = byte.Parse(value.Replace("0x", string.Empty), NumberStyles.HexNumber); }
        }

        public override string Storage
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        #endregion

        public ParameterUInt8Hex(SmpAdiParamCode code, SmpUserType read, SmpUserType write, System.Enum group) :
            base(code, read, write, group)
        {
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            return new ParameterUInt8Hex(Code, Read, Write, Group);
        }
    }
}
