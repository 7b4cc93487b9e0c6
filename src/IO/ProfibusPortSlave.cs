/*
 * Identifies a Profibus slave by its bus address and names it "Slave-" plus that address, so
 * address 5 gives "Slave-5".
 */
namespace Selvinex.IO
{
    public class ProfibusPortSlave : CyclicPortSlave
    {
        public byte Address { get; private set; }


        public ProfibusPortSlave(byte address, ushort vendor,
                                 ushort outputLength, ushort outputOffset,
                                 ushort inputLength, ushort inputOffset)
            : base(string.Format("Slave-{0}", address), vendor,
                   outputLength, outputOffset,
                   inputLength, inputOffset)
        {
            Address = address;
        }
    }
}
