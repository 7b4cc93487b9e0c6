/*
 * Holds per-slave state for HilscherEthercat: the handle and station address found during
 * discovery, a buffer sized to the input length that is reused on every input read, and a list of
 * partial-data flags per index that HasPartialData fills on first use.
 */
using System.Collections.Generic;

namespace Selvinex.IO
{
	/// <summary>
	/// IO - Port Cyclic Port Slave
	/// </summary>

	internal class HilscherEthercatSlave : CyclicPortSlave
	{
		public uint SlaveHandle { get; private set; }
		public uint StationAddress { get; private set; }
		public byte[] Buffer { get; private set; }

		public List<KeyValuePair<ushort, bool>> AcyclicDataInfo { get; private set; }

		internal HilscherEthercatSlave(string name, ushort vendor, ushort outputLength, ushort outputOffset, ushort inputLength, ushort inputOffset, uint slaveHandle, uint stationAddress) : base(name, vendor, outputLength, outputOffset, inputLength, inputOffset)
		{
			SlaveHandle = slaveHandle;
			StationAddress = stationAddress;
			Buffer = new byte[inputLength];
			AcyclicDataInfo = new List<KeyValuePair<ushort, bool>>();
		}
	}
}
