using System.Collections.Generic;

using Selvinex.Wrapping;

namespace Selvinex.IO
{
    /// <summary>
    /// One mapped device or submodule; the handles address acyclic requests and the queue holds
    /// diagnostic indications until ReceiveData acknowledges them.
    /// </summary>
    class HilscherProfinetSlave : CyclicPortSlave
    {

        #region Constructor

        internal HilscherProfinetSlave(string name, ushort vendor, ushort outputLength, ushort outputOffset, ushort inputLength, ushort inputOffset, ushort slaveHandle, ushort submoduleHandle)
            : base(name, vendor, outputLength, outputOffset, inputLength, inputOffset)
        {
            SlaveHandle = slaveHandle;
            SubmoduleHandle = submoduleHandle;
            // Sized to the input area so each read of it fits without reallocating.
            Buffer = new byte[inputLength];
            Diagnostics = new Queue<Cifx32dllPacket>();
        }

        #endregion Constructor

        #region Properties

        public ushort SlaveHandle { get; private set; }

        public ushort SubmoduleHandle { get; private set; }

        public byte[] Buffer { get; private set; }

        public Queue<Cifx32dllPacket> Diagnostics { get; private set; }

        #endregion Properties
    }
}
