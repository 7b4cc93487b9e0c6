using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Selvinex.Common;

namespace Selvinex.Flash
{
	public class FlashProgram
	{
		/// <summary>
		/// Rows are sector start address and length; row index is the sector number, so row 0 is
		/// sector A. Rows run from the highest address down.
		/// </summary>
		private static readonly uint[,] flashF281X = new uint[,]
		{
			{ 0x3F6000, 0x2000  },
			{ 0x3F4000, 0x2000  },
			{ 0x3F0000, 0x4000  },
			{ 0x3EC000, 0x4000  },
			{ 0x3E8000, 0x4000  },
			{ 0x3E4000, 0x4000  },
			{ 0x3E0000, 0x4000  },
			{ 0x3DC000, 0x4000  },
			{ 0x3DA000, 0x2000  },
			{ 0x3D8000, 0x2000  }
		};
		private static readonly uint[,] flashF28035 = new uint[,]
		{
			{ 0x3F6000, 0x2000  },
			{ 0x3F4000, 0x2000  },
			{ 0x3F2000, 0x2000  },
			{ 0x3F0000, 0x2000  },
			{ 0x3EE000, 0x2000  },
			{ 0x3EC000, 0x2000  },
			{ 0x3EA000, 0x2000  },
			{ 0x3E8000, 0x2000  }
		};

		public byte[] Data { get; private set; }

		public FlashProgramTargetProcessor Processor { get; private set; }

		public FlashProgramSection[] Sections { get; private set; }
		/// <summary>
		/// Size of program's flashable sections (in bytes)
		/// </summary>
		public int Length { get; private set; }

		public uint EntryPoint { get; private set; }

		/// <summary>
		/// Sector select mask (each bit in this mask represents one sector that should be erased before programming)
		/// </summary>
		public uint SectorMask { get; private set; }

		/// <summary>
		/// Letter representation of sectors that should be erased before programming
		/// </summary>
		public string SectorList { get; private set; }

		public int SectorCount { get; private set; }

		/// <summary>
		/// True when the first section's offset is nonzero; the non-COFF path builds its first
		/// section at offset zero.
		/// </summary>
		public bool CoffFormat
		{
			get { return !(Sections[0].Offset == 0); }
		}

		public FlashProgram(byte[] data) // COFF format is supported
		{
			Data = (byte[])data.Clone();

			List<FlashProgramSection> sectionList = new List<FlashProgramSection>();

			// Any file not starting with 0xC2 is read as a raw F281x image laid out as consecutive
			// sectors.
			if (BitConverter.ToUInt16(Data, 0) != 0xC2)
			{
				Processor = FlashProgramTargetProcessor.F281x;
				// Walks from the last, lowest-address sector up, so the image's byte order follows
				// ascending addresses.
				for (int sectorIndex = GetSectorCount(Processor) - 1; sectorIndex >= 0; sectorIndex--)
				{
					// Sector lengths count 16-bit words, so bytes are twice the length; each
					// section starts where the previous ended.
					sectionList.Add(new FlashProgramSection(GetSectorChar(sectorIndex).ToString(), GetSectorAddress(Processor, sectorIndex), Length, (Int32)GetSectorLength(Processor, sectorIndex) * 2));
					Length += sectionList[sectionList.Count - 1].Length;
				}
				Sections = sectionList.ToArray();

				// Entry point is read from 20 bytes before the image end as two 16-bit halves,
				// high first, then halved.
				EntryPoint = (uint)(BitConverter.ToUInt16(Data, Length - 20) << 16 | BitConverter.ToUInt16(Data, Length - 18)) / 2;
			}
			else
			{
				if (BitConverter.ToUInt16(Data, 16) != 0x1C)
					throw new ErrorInfo(Localizer.GetString(FlashProgramErrorCode.NoEntryPoint));

				if (BitConverter.ToUInt16(Data, 20) != 0x9D)
					throw new ErrorInfo(Localizer.GetString(FlashProgramErrorCode.WrongTargetProcessor));

				// Section names longer than eight bytes are looked up at this offset, past the
				// 18-byte entries counted at offset 12.
				int seciton_offset = BitConverter.ToInt32(Data, 8) + BitConverter.ToInt32(Data, 12) * 18;
				for (UInt16 sectionIndex = 0; sectionIndex < BitConverter.ToUInt16(Data, 2); sectionIndex++)
				{
					// Section headers are 48 bytes each; the length field counts words, hence
					// doubled to bytes.
					int sectionLength = BitConverter.ToInt32(Data, sectionIndex * 48 + 66) * 2;
					int sectionOffset = BitConverter.ToInt32(Data, sectionIndex * 48 + 70);
					uint sectionAddress = BitConverter.ToUInt32(Data, sectionIndex * 48 + 62);

					// Only sections with data and none of the flag bits 0x13 set are kept as
					// flashable.
					if (sectionLength > 0 && sectionOffset > 0 && ((BitConverter.ToUInt32(Data, sectionIndex * 48 + 90) & 0x13) == 0))
					{
						string name = Strings.FromNullTerminated(Data, sectionIndex * 48 + 50, 8);
						// An empty inline name means the name lives at the offset stored in the
						// header.
						if (name == string.Empty)
							name = Strings.FromNullTerminated(Data, seciton_offset + BitConverter.ToInt32(Data, sectionIndex * 48 + 54), 0xFF);

						sectionList.Add(new FlashProgramSection(name, sectionAddress, sectionOffset, sectionLength));
						Length += sectionLength;
					}
				}

				if (sectionList.Count > 0)
					Sections = sectionList.ToArray();
				else
					throw new ErrorInfo(Localizer.GetString(FlashProgramErrorCode.NoFlashableData));

				EntryPoint = BitConverter.ToUInt32(Data, 38);

				Processor = FlashProgramTargetProcessor.Unknown;

				// evaluate target processor from section addresses
				foreach (FlashProgramSection section in Sections)
				{
					// Any section between the lowest F281x sector and the lowest F28035 sector can
					// only be F281x flash.
					if (section.Address >= flashF281X[flashF281X.GetLength(0) - 1, 0] &&
						section.Address < flashF28035[flashF28035.GetLength(0) - 1, 0])
					{
						Processor = FlashProgramTargetProcessor.F281x;

						break;
					}
				}

				// evaluate target processor from COFF file information
				if (Processor == FlashProgramTargetProcessor.Unknown)
				{
					string cpuname = string.Empty;

					int cpu_name_tag = BitConverter.ToInt32(Data, seciton_offset);
					// Scans null-terminated strings after the four-byte size field until one names
					// a known CPU.
					for (int index = 0; index < (BitConverter.ToInt32(Data, seciton_offset) - 4); index++)
					{
						if (Data[index + seciton_offset + 4] == 0)
						{
							if (cpuname.Contains("2803x"))
							{
								Processor = FlashProgramTargetProcessor.F28035;

								break;
							}
							else if (cpuname.Contains("2812"))
							{
								Processor = FlashProgramTargetProcessor.F281x;

								break;
							}
							else
								cpuname = string.Empty;
						}
						else
							cpuname += (char)Data[index + seciton_offset + 4];
					}
				}

				if (Processor == FlashProgramTargetProcessor.Unknown)
					throw new ErrorInfo(Localizer.GetString(FlashProgramErrorCode.UnknownTargetProcessor));
			}

			// sector erase planning
			for (int sector = 0; sector < GetSectorCount(Processor); sector++)
			{
				bool conflict = false;
				foreach (FlashProgramSection section in Sections)
				{
					uint secSectorAddr = GetSectorAddress(Processor, sector);
					uint secSectorLen = GetSectorLength(Processor, sector);

					if ((section.Address >= secSectorAddr && section.Address < secSectorAddr + secSectorLen) || // section start address is in sector address range
						(section.Address + (section.Length / 2) > secSectorAddr && section.Address + (section.Length / 2) <= secSectorAddr + secSectorLen) || // section end address is in sector address range
						(section.Address < secSectorAddr && section.Address + (section.Length / 2) > secSectorAddr + secSectorLen)) // section start & end addresses goes through sector
					{
						conflict = true;

						break;
					}
				}

				if (conflict)
				{
					// Bit n stands for sector n, lettered 'A' + n.
					SectorMask |= (uint)(1 << sector);

					SectorList += GetSectorChar(sector);
					SectorCount += 1;
				}
			}
		}

		public FlashProgram(Stream stream) :
			this(Bytes.FromStream(stream))
		{
		}

		public FlashProgram(string file) :
			this(Bytes.FromFile(file))
		{
		}

		public InfoView FindInfo()
		{
			foreach (FlashProgramSection section in Sections)
			{
				int offset;
				if (InfoView.FindOffset(Data, section.Offset, section.Length, out offset))
				{
					for (var sectorIndex = 0; sectorIndex < GetSectorCount(Processor); sectorIndex++)
					{
						var sectorAddr = FlashProgram.GetSectorAddress(Processor, sectorIndex);
						var sectorLen = FlashProgram.GetSectorLength(Processor, sectorIndex);
						// The info block must fit inside one sector; 214 bytes is the span checked,
						// halved to words like the byte offset within the section.
						if (section.Address + (offset - section.Offset) / 2 >= sectorAddr && section.Address + (offset - section.Offset) / 2 + 214 / 2 <= sectorAddr + sectorLen)
							return new InfoView(Data, offset, sectorIndex);
					}
				}
			}

			return null;
		}

		public static byte[] CreateBootloader(FlashProgramTargetProcessor processor)
		{
			var assembly = typeof(FlashProgram).Assembly;
			var resource = Utils.FindResource(assembly, typeof(FlashProgram).FullName.Replace(typeof(FlashProgram).Name, string.Format("{0}.boot", processor.ToString().ToUpper())));

			var program = new FlashProgram(resource);

			// Each section adds six header bytes (length word plus address); 24 bytes cover the
			// leading header.
			var data = new byte[program.Length + program.Sections.Length * 6 + 24];

			var writer = new BinaryWriter(new MemoryStream(data, true));
			// After the magic word, 16 bytes are left zero before the entry point.
			writer.Write((ushort)0x8AA); // magic word
			writer.Seek(16, SeekOrigin.Current);
			// 32-bit values are written with their 16-bit halves swapped, high half first.
			writer.Write(program.EntryPoint >> 16 | program.EntryPoint << 16);
			foreach (FlashProgramSection section in program.Sections)
			{
				writer.Write((ushort)(section.Length / 2)); // COFF section length is double of flash section length
				writer.Write(section.Address >> 16 | section.Address << 16);
				writer.Write(Bytes.Extract(program.Data, section.Offset, section.Length));
			}

			return data;
		}

		public static uint GetOtpAddress(FlashProgramTargetProcessor processor)
		{
			switch (processor)
			{
				// All supported processors share this OTP address.
				case FlashProgramTargetProcessor.F281X:
				case FlashProgramTargetProcessor.F281x:
				case FlashProgramTargetProcessor.F28035:
					return 0x3D7800;
				default:
					throw new NotSupportedException();
			}
		}

		public static uint GetSectorAddress(FlashProgramTargetProcessor processor, int sector)
		{
			switch (processor)
			{
				case FlashProgramTargetProcessor.F281X:
				case FlashProgramTargetProcessor.F281x:
					return flashF281X[sector, 0];
				case FlashProgramTargetProcessor.F28035:
					return flashF28035[sector, 0];
				default:
					throw new NotSupportedException();
			}
		}

		public static uint GetSectorLength(FlashProgramTargetProcessor processor, int sector)
		{
			switch (processor)
			{
				case FlashProgramTargetProcessor.F281X:
				case FlashProgramTargetProcessor.F281x:
					return flashF281X[sector, 1];
				case FlashProgramTargetProcessor.F28035:
					return flashF28035[sector, 1];
				default:
					throw new NotSupportedException();
			}
		}

		public static int GetSectorCount(FlashProgramTargetProcessor processor)
		{
			switch (processor)
			{
				case FlashProgramTargetProcessor.F281X:
				case FlashProgramTargetProcessor.F281x:
					return flashF281X.GetLength(0);
				case FlashProgramTargetProcessor.F28035:
					return flashF28035.GetLength(0);
				default:
					throw new NotSupportedException();
			}
		}

		public static uint GetFlashSize(FlashProgramTargetProcessor processor)
		{
			uint size = 0;
			for (int sector = 0; sector < GetSectorCount(processor); sector++)
				size += GetSectorLength(processor, sector);

			return size;
		}

		/// <summary>
		/// Sector 0 is 'A', 1 is 'B' and so on.
		/// </summary>
		public static char GetSectorChar(int sector)
		{
			return (char)('A' + sector);
		}
	}

	/// <summary>
	/// Address is in words; Offset and Length are in bytes of Data.
	/// </summary>
	public class FlashProgramSection
	{
		public string Name { get; private set; }
		public uint Address { get; private set; }
		public Int32 Offset { get; private set; }
		public Int32 Length { get; private set; }

		internal FlashProgramSection(string name, uint address, Int32 offset, Int32 length)
		{
			Name = name;
			Address = address;
			Offset = offset;
			Length = length;
		}
	}
}
