/*
 * Stores an enumeration as a two-byte unsigned number whose keys are the enum members passed to
 * the constructor. Storage is the plain decimal number.
 */
using System;

namespace Selvinex.SMP.Legacy
{
    public class ParameterEnumeration : KeyParameter
    {
        protected override int Length
        {
            get
            {
                return 2;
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
                return BitConverter.ToUInt16(Data, 0);
            }
            set
            {
                // Convert.ToUInt16 rounds fractions to the nearest integer and throws
                // OverflowException below 0 or above 65535.
                Data = BitConverter.GetBytes(Convert.ToUInt16(value));
            }
        }

        public ParameterEnumeration(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group, params Enum[] items) : base(SmpDataType.DT_ENUM, code, read, write, group, items)
        { }

        protected override KeyParameter CloneKeyParameter()
        {
            // Created without items, because the base clone copies the original key list onto it
            // afterwards.
            return new ParameterEnumeration(Code, Read, Write, Group);
        }
    }
}
