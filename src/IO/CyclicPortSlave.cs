/*
 * Describes one slave of a cyclic port: its name, vendor number, and the length and offset of its
 * output and input areas, all fixed at construction. It also holds an Input buffer that only code
 * in the same assembly can replace.
 */
using Selvinex.Common;

namespace Selvinex.IO
{
    public class CyclicPortSlave
    {
        public string Name { get; private set; }
        public ushort Vendor { get; private set; }

        public ushort OutputLength { get; private set; }
        public ushort OutputOffset { get; private set; }
        public ushort InputLength { get;  private set;}
        public ushort InputOffset { get; private set; }

        /// <summary>
        /// The constructor does not set this, so it stays null until something assigns it.
        /// </summary>
        public byte[] Input { get; internal set; }

        protected CyclicPortSlave(string name, ushort vendor,
            ushort outputLength, ushort outputOffset, ushort inputLength, ushort inputOffset)
        {
            Name = name;
            Vendor = vendor;
            OutputOffset = outputOffset;
            OutputLength = outputLength;
            InputOffset = inputOffset;
            InputLength = inputLength;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
