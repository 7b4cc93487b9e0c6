using System;

namespace Selvinex.Flash
{
	/// <summary>
	/// Access to the settings of a DDF-I module.
	/// </summary>
	public class DdfiSettings : FirmwareSettings
	{
		public const string STRUCTURE_TYPE = "DDF-I";

		public override string StructureType
		{
			get { return STRUCTURE_TYPE; }
		}

		public override string ModuleName
		{
			// The 8 bytes at 26-33 end exactly where OrderNumber begins at 34, so a longer limit
			// would overwrite it.
			get	{ return Common.Strings.FromNullTerminated(data, offset + 26, 8); }
			set { Common.Strings.ToNullTerminated(value, data, offset + 26, 8); }
		}

		public override uint OrderNumber
		{
			// BitConverter uses the host's byte order, so the record's layout matches only on
			// little-endian machines such as x86 Windows.
			get	{ return BitConverter.ToUInt32(data, offset + 34); }
			set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 34, 4); }
		}

		public override string PasswordFlash
		{
			get	{ return Common.Strings.FromNullTerminated(data, offset + 98, 14); }
			set { Common.Strings.ToNullTerminated(value, data, offset + 98, 14); }
		}

		/// <summary>
		/// This counter lies in bytes 0-5, which CopyFrom skips, so copying another module's
		/// settings keeps this module's own count.
		/// </summary>
		public UInt16 WriteAccessCount
		{
			get { return BitConverter.ToUInt16(data, offset); }
			set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset, 2); }
		}

		public UInt16 BaudRateSerial
		{
			get { return BitConverter.ToUInt16(data, offset + 8); }
			set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 8, 2); }
		}

		public UInt16 BaudRateCan
		{
			get { return BitConverter.ToUInt16(data, offset + 10); }
			set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 10, 2); }
		}

		public Single MaxTemperature
		{
			get { return BitConverter.ToSingle(data, offset + 14); }
			set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 14, 4); }
		}

		public Single MinTemperature
		{
			get { return BitConverter.ToSingle(data, offset + 18); }
			set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 18, 4); }
		}

		/// <summary>
		/// Bytes 38-41 follow OrderNumber (34-37), and LifeSignId (42-43) follows them.
		/// </summary>
		public UInt32 LifeSignTime
		{
			get { return BitConverter.ToUInt32(data, offset + 38); }
			set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 38, 4); }
		}

		public UInt16 LifeSignId
		{
			get { return BitConverter.ToUInt16(data, offset + 42); }
			set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 42, 2); }
		}

		/// <summary>
		/// The offset must leave at least 150 bytes in data, because CopyFrom writes 0x90 bytes
		/// starting at offset + 6.
		/// </summary>
		public DdfiSettings(byte[] data, int offset)
			: base(data, offset)
		{
		}

		/// <summary>
		/// Copy another module's settings struct into this one.
		/// </summary>
		public override void CopyFrom(FirmwareSettings settings)
		{
			// copy everything but offsets 0-5
			Buffer.BlockCopy((settings as DdfiSettings).data, (settings as DdfiSettings).offset + 6, data, offset + 6, 0x90);
		}
	}
}
