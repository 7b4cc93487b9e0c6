/*
 * Wraps a slave information reply of at least 108 bytes and decodes each field on demand from
 * fixed little-endian offsets. The constructor throws ArgumentException on shorter data and keeps
 * the array, not a copy.
 */
using System;
using Selvinex.Common;

namespace Selvinex.IO
{
	/// <summary>
	/// IO - Port Cyclic Port Device
	/// </summary>

	internal class HilscherEthercatDevice
	{
		public const byte DATA_LENGTH = 108;

		public byte[] SourceData { get; private set; }

		public uint SlaveHandle => BitConverter.ToUInt32(SourceData, 0);
		public uint StationAddress => BitConverter.ToUInt32(SourceData, 8);
		public uint AutoIncAddress => BitConverter.ToUInt32(SourceData, 12);
		public uint CurrentState => BitConverter.ToUInt32(SourceData, 16);
		public uint LastError => BitConverter.ToUInt32(SourceData, 20);
		/// <summary>
		/// Taken from the 80 bytes between offset 24 and offset 104, where EmergencyReported
		/// begins.
		/// </summary>
		public string SlaveName => Strings.FromNullTerminated(SourceData, 24, 80);
		public uint EmergencyReported => BitConverter.ToUInt32(SourceData, 104);

		internal HilscherEthercatDevice(byte[] data)
		{
			if ((SourceData = data).Length < DATA_LENGTH)
				throw new ArgumentException();
		}
	}
}
