/*
 * Keeps a yes/no flag in one byte. Its keys are 0 for the localized No word and 1 for Yes, so the
 * shared key logic supplies its text, and a one-byte value always matches a key. Storage writes
 * lowercase "true" or "false".
 */
using System;
using Selvinex.Common;

namespace Selvinex.SMP.Legacy
{
    public class ParameterBoolean : KeyParameter
    {
        public bool Value
        {
            get
            {
                // Any nonzero first byte reads as true.
                return BitConverter.ToBoolean(Data, 0);
            }
            set
            {
                // BitConverter.GetBytes(bool) yields one byte, 1 or 0, which matches Length.
                Data = BitConverter.GetBytes(value);
            }
        }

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
                return Value.ToString().ToLower();
            }
            set
            {
                Value = bool.Parse(value);
            }
        }

        public override decimal Number
        {
            get
            {
                return Convert.ToDecimal(Value);
            }
            set
            {
                // Any nonzero decimal becomes true, so setting 5 stores 1, and the flag reads back
                // as Yes.
                Value = Convert.ToBoolean(value);
            }
        }

        public ParameterBoolean(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(SmpDataType.DT_BOOL, code, read, write, group, new LocalizerText[] { Localizer.TEXT_WORD_NO, Localizer.TEXT_WORD_YES })
        {
        }

        protected override KeyParameter CloneKeyParameter()
        {
            return new ParameterBoolean(Code, Read, Write, Group);
        }
    }
}
