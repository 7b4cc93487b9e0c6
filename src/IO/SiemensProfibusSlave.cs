/**
 *  USING
 */

using Selvinex.Wrapping;

/**
 *  NAMESPACE
 */

namespace Selvinex.IO
{
    /**
     *  CLASS
     */

    internal class SiemensProfibusSlave : ProfibusPortSlave
    {
        /**
         * PROPERTY
         */

        public short DiagCounter { get; set; }
        /// <summary>
        /// Reference from DP_get_cref that addresses this slave in acyclic record requests; zero on
        /// the legacy path.
        /// </summary>
        public uint AccessReference { get; set; }
        /// <summary>
        /// Last id used for an acyclic request; incremented before each request and compared with
        /// the confirmation id.
        /// </summary>
        public ushort AcyclicCounter { get; set; }

        /**
         * INTERFACE
         */

        internal SiemensProfibusSlave(byte address, ushort vendor, byte outputLength, byte inputLength, short diagCounter, uint accessReference)
            : base(address, vendor, outputLength, 0, inputLength, 0)
        {
            DiagCounter = diagCounter;
            AccessReference = accessReference;
        }
    }
}
