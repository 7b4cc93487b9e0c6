using System;

namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// An enumeration parameter stored as a two-byte unsigned key selecting one of the items.
    /// </summary>
    public class ParameterEnumeration : KeyParameter
    {
        protected override int Length
        {
            get { return 2; }
        }

        public override string Storage
        {
            get { return Number.ToString(); }
        }
        
        public override decimal Number
        {
            // Reads the key from the first two bytes in machine byte order.
            get { return BitConverter.ToUInt16(Data, 0); }
            // Convert.ToUInt16 rounds fractions and throws OverflowException for values outside 0
            // to 65535.
            set { Data = BitConverter.GetBytes(Convert.ToUInt16(value)); }
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="code">ADI code of the represented configuration parameter.</param>
        /// <param name="read">Least required access right to read this parameter.</param>
        /// <param name="write">Least required access right to write this parameter.</param>
        /// <param name="group">Reference to a group which is to assign the constructed instance.</param>
        /// <param name="items">References to each element which is to assign the constructed instance.</param>
        public ParameterEnumeration(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group, params Enum[] items)
            : base(SmpDataType.DT_ENUM, code, read, write, group, items)
        {
        }

        protected override KeyParameter CloneKeyParameter()
        {
            // The item list is not passed on, so the clone is built with no items.
            return new ParameterEnumeration(Code, Read, Write, Group);
        }
    }
}
