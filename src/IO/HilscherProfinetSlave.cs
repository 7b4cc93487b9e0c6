/*
 * Keeps the per-slave state that the Profinet port needs beyond the base slave: the slave and
 * submodule handles for mailbox addressing, a reusable input buffer, and a queue of pending
 * diagnostic packets.
 */
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    internal class HilscherProfinetSlave : CyclicPortSlave
    {
        public ushort SlaveHandle { get; private set; }
        public ushort SubmoduleHandle { get; private set; }
        /// <summary>
        /// Sized to the input length once, then refilled by every cyclic read and compared with
        /// Input to detect changes.
        /// </summary>
        public byte[] Buffer { get; private set; }
        /// <summary>
        /// Filled by AcyclicQuery when a diagnostic log indication names this slave's submodule
        /// handle, and emptied by ReceiveData.
        /// </summary>
        public Queue<Cifx32dllPacket> Diagnostics { get; private set; }
        internal HilscherProfinetSlave(string name,
            ushort vendor,
            ushort outputLength,
            ushort outputOffset,
            ushort inputLength,
            ushort inputOffset,
            ushort slaveHandle,
            ushort submoduleHandle) :
            base(
                name,
                vendor,
                outputLength,
                outputOffset,
                inputLength,
                inputOffset)
        {
            SlaveHandle = slaveHandle;
            SubmoduleHandle = submoduleHandle;
            Buffer = new byte[inputLength];
            Diagnostics = new Queue<Cifx32dllPacket>();
        }
    }
}
