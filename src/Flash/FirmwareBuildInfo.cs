using System;
using System.Text;

using Selvinex.Common;

namespace Selvinex.Flash
{
	public class FirmwareBuildInfo
	{
		public const string START_SIGN = "IdlB";
		public const string END_SIGN = "IBoE";
		/// <summary>
		/// Byte count between the two signatures; the end signature must sit exactly this far after
		/// the start signature.
		/// </summary>
		public const byte DATA_LENGTH = 232;

		public byte[] SourceData { get; private set; }
		public Int32 SourceOffset { get; private set; }

		// In case of any changes in size or order of the following properties,
		// also adjust DATA_LENGTH constant value.
		public uint Crc32Total
		{
			get { return BitConverter.ToUInt32(SourceData, SourceOffset + 0); }
			set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, SourceData, SourceOffset + 0, 4); }
		}

		public uint MajorVersion
		{
			get { return BitConverter.ToUInt32(SourceData, SourceOffset + 8); }
		}

		public uint MinorVersion
		{
			get { return BitConverter.ToUInt32(SourceData, SourceOffset + 12); }
		}

		public uint BuildNumber
		{
			get { return BitConverter.ToUInt32(SourceData, SourceOffset + 16); }
		}

		public uint RevisionNumber
		{
			get { return BitConverter.ToUInt32(SourceData, SourceOffset + 20); }
		}

		public uint CompilerVersion
		{
			get { return BitConverter.ToUInt32(SourceData, SourceOffset + 24); }
		}

		public string SoftwareType
		{
			// The four characters are read as two swapped byte pairs (30, 31, 28, 29), then
			// trimmed.
			get { return Strings.FromNullTerminated(new byte[] { SourceData[SourceOffset + 30], SourceData[SourceOffset + 31], SourceData[SourceOffset + 28], SourceData[SourceOffset + 29] }).Trim(); }
		}

		public string CompileTime
		{
			get { return GetString(34, 18); }
		}

		public string CompileDate
		{
			get { return GetString(52, 24); }
		}

		public string BuildDescriptor
		{
			get { return GetString(76, 32); }
		}

		public string BuildHost
		{
			get { return GetString(108, 24); }
		}

		public string BuildUser
		{
			get { return GetString(132, 24); }
		}

		public uint Crc32Program
		{
			get { return BitConverter.ToUInt32(SourceData, SourceOffset + 156); }
		}

		public FirmwareBuildInfoHardware SupportedHardware
		{
			get { return (FirmwareBuildInfoHardware)BitConverter.ToUInt32(SourceData, SourceOffset + 160); }
		}

		public UInt16 StructureMajor
		{
			get { return BitConverter.ToUInt16(SourceData, SourceOffset + 228); }
		}

		public UInt16 StructureMinor
		{
			get { return BitConverter.ToUInt16(SourceData, SourceOffset + 230); }
		}

		public string VersionString
		{
			// Revision comes before build, not the property declaration order.
			get { return string.Format("{0}.{1}.{2}.{3}", MajorVersion, MinorVersion, RevisionNumber, BuildNumber); }
		}

		/// <summary>
		/// Keeps a reference to the buffer, so the Crc32Total setter writes straight into it.
		/// </summary>
		private FirmwareBuildInfo(byte[] data, int offset)
		{
			SourceData = data;
			SourceOffset = offset;
		}

		public static bool Find(byte[] data, int start, int amount, out FirmwareBuildInfo result)
		{
			result = null;

			int offset;
			while ((offset = Bytes.Search(data, Encoding.ASCII.GetBytes(START_SIGN), start, amount)) >= 0)
			{
				offset += START_SIGN.Length;
				// A match counts only if the full block and end signature fit in the data after
				// the start signature.
				if ((data.Length - offset) >= DATA_LENGTH + END_SIGN.Length &&
					Bytes.Identical(data, offset + DATA_LENGTH, Encoding.ASCII.GetBytes(END_SIGN), 0, END_SIGN.Length))
				{
					result = new FirmwareBuildInfo(data, offset);

					return true;
				}

				// Continues searching just past the rejected signature so a later match can still
				// be found.
				amount -= offset - start;
				start = offset;
			}

			return false;
		}

		private string GetString(int offset, int byteLength)
		{
			// A value of 1 at offset 32 selects Unicode strings; any other value reads them as
			// null-terminated ANSI.
			if (BitConverter.ToUInt16(SourceData, SourceOffset + 32) != 1) // ANSI version string
				return Strings.FromNullTerminated(SourceData, SourceOffset + offset, byteLength);
			else
				return Strings.FromUnicode(SourceData, SourceOffset + offset, byteLength);
		}
	}
}
