/*
 * Decodes a Profibus slave's diagnostic block from a slice of a larger buffer. The raw slice is
 * kept in the base class, and the slave state, master byte, vendor number and extended bytes are
 * exposed as properties.
 */
using Selvinex.Common;
using System;

namespace Selvinex.IO
{
    public class ProfibusPortDiagnostics : CyclicPortDiagnostics
    {
        public ProfibusPortSlaveState State { get; private set; }
        public byte Master { get; private set; }
        public ushort Vendor { get; private set; }
        public byte[] Extended { get; private set; }


        internal ProfibusPortDiagnostics(byte[] data, int offset, int length)
            : base(Bytes.Extract(data, offset, length))
        {
            // A block shorter than six bytes throws NotSupportedException. Bytes 0 and 1 give the
            // state in the machine's byte order, byte 2 is skipped, byte 3 is Master, and bytes 4
            // and 5 give the vendor number high byte first. With a length of 8, Extended gets the
            // last two bytes. Reserved1 is removed from the state whenever it is set.
            if (length >= 6)
            {
                State = (ProfibusPortSlaveState)BitConverter.ToUInt16(data, offset);
                if (State.HasFlag(ProfibusPortSlaveState.Reserved1))
                    State ^= ProfibusPortSlaveState.Reserved1;
                Master = data[offset + 3];
                Vendor = (ushort)(data[offset + 4] << 8 | data[offset + 5]);
                Extended = Bytes.Extract(data, offset + 6, length - 6);
            }
            else
                throw new NotSupportedException();
        }

        /// <summary>
        /// Prints the vendor as four uppercase hex digits, so 0x00AB shows as "00AB".
        /// </summary>
        public override string ToString()
        {
            return Strings.WordSequence(
                State,
                Master,
                Vendor.ToString("X4"),
                BitConverter.ToString(Extended));
        }
    }
}
