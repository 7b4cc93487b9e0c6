/*
 * Parses a Texas Instruments firmware image into its target processor, its flashable sections with
 * their image offsets and lengths, and an entry point. The first 16-bit word decides whether the
 * image is a raw flash image or a COFF file. Both paths end in one pass that records in
 * SectorMask, SectorList and SectorCount every processor sector a section touches. FindLegacyInfo
 * later searches the sections for an InfoView block that fits inside one sector. Section lengths
 * count bytes and addresses count 16-bit words, so sizes are doubled when sections are built and
 * halved for address arithmetic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Selvinex.Common;

namespace Selvinex.Flash
{
	/// <summary>
	/// Implements a Texas Instruments compatible firmware object.
	/// </summary>
	public class TiFirmware
	{
		/// <summary>
		/// English and German message pairs, resolved by Localizer.GetString when a parse failure
		/// is thrown as ErrorInfo.
		/// </summary>
		private static readonly LocalizerText TEXT_MISSING_ENTRY_POINT      = ("No entry point found in the COFF structure!", "Kein Einstiegspunkt in der COFF-Struktur gefunden!");
		private static readonly LocalizerText TEXT_UNSUPPORTED_TARGET      = ("Unsupported target processor of the COFF structure!", "Nicht unterstützter Zielprozessor der COFF-Struktur!");
		private static readonly LocalizerText TEXT_MISSING_FLASHABLE_DATA  = ("No flashable data sections available in the COFF structure!", "Keine flashbaren Datensektionen in der COFF-Struktur verfügbar!");
		private static readonly LocalizerText TEXT_UNKNOWN_TARGET          = ("Unknown target processor of the firmware!", "Unbekannter Zielprozessor der Firmware!");

		/// <summary>
		/// Specifies the raw firmware data.
		/// </summary>
		public byte[] Data { get; private set; }

		/// <summary>
		/// Specifies the build information of the firmware.
		/// </summary>
		public FirmwareBuildInfo Build { get; private set; }

		/// <summary>
		/// Specifies the target processor of the firmware.
		/// </summary>
		public TiProcessor Processor { get; private set; }

		/// <summary>
		/// Specifies the data sections of the firmware.
		/// </summary>
		public TiFirmwareSection[] Sections { get; private set; }

		/// <summary>
		/// Specifies the length of the firmware.
		/// </summary>
		public int Length { get; private set; }

		/// <summary>
		/// Specifies the entry point of the firmware.
		/// </summary>
		public int EntryPoint { get; private set; }

		/// <summary>
		/// Specifies the sector mask of the firmware.
		/// </summary>
		public UInt32 SectorMask { get; private set; }

		/// <summary>
		/// Specifies the used sectors of the firmware.
		/// </summary>
		public string SectorList { get; private set; }

		/// <summary>
		/// Specifies the number of sectors of the firmware.
		/// </summary>
		public int SectorCount { get; private set; }

		/// <summary>
		/// Indicates whether the firmware is in COFF format.
		/// </summary>
		public bool CoffFormat => this.Sections[0].Offset != 0;

		/// <summary>
		/// Create a new firmware object from a binary.
		/// </summary>
		/// <param name="data">The byte array of the firmware.</param>
		public TiFirmware(byte[] data)
		{
			// Clones the input, so later changes to the caller's array do not reach Data.
			this.Data = (byte[])data.Clone();
			var sectionList = new List<TiFirmwareSection>();

			if (BitConverter.ToUInt16(this.Data, 0) != 0x00C2)	// 281X always have 00011000 0000 00C2 A800 0000 0000 as first 48 bytes
			{
				// F281X is assumed unless build info is found with a software type starting with
				// "IXTEREN" and an image size of exactly twice the flash size of F28377D, F28377S or
				// F280049C, tried in that order. When no build info is found, Build stays null.
				this.Processor = new TiProcessor(TiProcessorType.F281X);

				if (FirmwareBuildInfo.Find(this.Data, 0, this.Data.Length, out var result))
				{
					if ((this.Build = result).SoftwareType.StartsWith("IXTEREN"))
					{
						if      (data.Length == new TiProcessor(TiProcessorType.F28377D).GetFlashSize() * 2) this.Processor = new TiProcessor(TiProcessorType.F28377D);
						else if (data.Length == new TiProcessor(TiProcessorType.F28377S).GetFlashSize() * 2) this.Processor = new TiProcessor(TiProcessorType.F28377S);
						else if (data.Length == new TiProcessor(TiProcessorType.F280049C).GetFlashSize() * 2) this.Processor = new TiProcessor(TiProcessorType.F280049C);
					}
				}

				// Builds one section per sector, from the highest index down, each starting where
				// the previous one ended. The highest sector gets offset 0, sector 0 ends the
				// image, and Length ends as the sum of all sector sizes in bytes.
				for (var i = this.Processor.GetNumberOfSectors() - 1; i >= 0; i--)
				{
					sectionList.Add(new TiFirmwareSection(this.Processor.GetSectorChar(i).ToString(), this.Processor.GetSectorAddress(i), this.Length, this.Processor.GetSectorLength(i) * 2));
					this.Length += sectionList[sectionList.Count - 1].Length;
				}

				this.Sections = sectionList.ToArray();

				// Only F281X reads an entry point here. It combines the words 20 and 18 bytes
				// before the end, high word first, and halves the result. Other raw images keep 0.
				if (this.Processor.Type == TiProcessorType.F281X) this.EntryPoint = (BitConverter.ToUInt16(this.Data, this.Length - 20) << 16 | BitConverter.ToUInt16(this.Data, this.Length - 18)) / 2;
			}
			else
			{
				if (BitConverter.ToUInt16(this.Data, 0x0010) != 0x001C) throw new ErrorInfo(Localizer.GetString(TEXT_MISSING_ENTRY_POINT));
				if (BitConverter.ToUInt16(this.Data, 0x0014) != 0x009D) throw new ErrorInfo(Localizer.GetString(TEXT_UNSUPPORTED_TARGET));

				var auxBase = BitConverter.ToInt32(this.Data, 0x0008) + BitConverter.ToInt32(this.Data, 0x000C) * 18;   // 18 name1, 2 type, 2 version, 4 clib, 4 align, 4 ebss, 4 estack, 4 etext, 4 addr1, 4 size1, 4 offset1, 2 page1, 90 reserved1

				for (var i = 0; i < BitConverter.ToUInt16(this.Data, 0x0002); i++)
				{
					// A section is kept only with a positive size and a positive flashAddr.
					// flashAddr becomes the section's Offset, so every COFF section has a non-zero
					// Offset, and that is what CoffFormat tests.
					var length = BitConverter.ToInt32(this.Data, i * 48 + 0x0042) * 2;    // 8 name1, 8 auxname1, 4 auxaddr1, 4 auxsize1, 4 faddr1, 4 fsize1, 4 auxoffset, 4 section1, 2 checksum1, 2 padding1
					var flashAddr = BitConverter.ToInt32(this.Data, i * 48 + 0x0046);
					if (length > 0 && flashAddr > 0 && (BitConverter.ToUInt32(this.Data, i * 48 + 0x005A) & 0x13) == 0)   // !DSECT && (!TEXT && !CINIT && OVERLAY)
					{
						var pageAddr = BitConverter.ToInt32(this.Data, i * 48 + 0x003E);
						var sectName = Strings.FromNullTerminated(this.Data, i * 48 + 0x0032, 8);
						// When the eight-byte name field is empty, the name is read from auxBase
						// plus the stored index, up to 255 bytes.
						if (sectName == string.Empty) sectName = Strings.FromNullTerminated(this.Data, auxBase + BitConverter.ToInt32(this.Data, i * 48 + 0x0036), 255);
						sectionList.Add(new TiFirmwareSection(sectName, pageAddr, flashAddr, length));
						this.Length += length;
					}
				}

				if (sectionList.Count == 0) throw new ErrorInfo(Localizer.GetString(TEXT_MISSING_FLASHABLE_DATA));

				this.Sections = sectionList.ToArray();
				this.EntryPoint = BitConverter.ToInt32(this.Data, 0x0026);

				var type = string.Empty;

				// Walks the null-terminated strings that follow the four-byte length at auxBase.
				// Each finished string is checked for "2812", "2803x" and "2806x" in that order,
				// and the first match decides. A last string with no terminator is never checked,
				// and finding no match throws below.
				for (var i = 0; i < BitConverter.ToInt32(this.Data, auxBase) - 4; i++)
				{
					if (this.Data[i + auxBase + 4] == 0)
					{
						if (type.Contains("2812"))
						{
							this.Processor = new TiProcessor(TiProcessorType.F281X);
							break;
						}
						if (type.Contains("2803x"))
						{
							this.Processor = new TiProcessor(TiProcessorType.F28035);
							break;
						}
						if (type.Contains("2806x"))
						{
							this.Processor = new TiProcessor(TiProcessorType.F28069);
							break;
						}
						type = string.Empty;
					}
					else type += (char)this.Data[i + auxBase + 4];
				}

				if (this.Processor == null) throw new ErrorInfo(Localizer.GetString(TEXT_UNKNOWN_TARGET));
			}

			for (var i = 0; i < this.Processor.GetNumberOfSectors(); i++)
			{
				foreach (var section in this.Sections)
				{
					var sa = this.Processor.GetSectorAddress(i);
					var sl = this.Processor.GetSectorLength(i);

					// A section covers Address up to Address + Length / 2 words and counts if it
					// starts in the sector, ends in it or spans it. For example, with a sector at
					// 0x8000 of 0x2000 words, a section at 0x7F00 with 0x400 bytes ends at 0x8100,
					// inside the sector, so the bit is set.
					if ((section.Address >= sa && section.Address < sa + sl) ||
						(section.Address + section.Length / 2 > sa && section.Address + section.Length / 2 <= sa + sl) ||
						(section.Address < sa && section.Address + section.Length / 2 > sa + sl))
					{
						// The break records each sector once, so SectorCount equals the number of
						// set bits. SectorList holds the sector characters in ascending index
						// order.
						this.SectorMask |= 0x01u << i;
						this.SectorList += this.Processor.GetSectorChar(i).ToString();
						this.SectorCount++;

						break;
					}
				}
			}
		}

		/// <summary>
		/// Create a new firmware object from a file stream.
		/// </summary>
		/// <param name="stream">The file stream of the firmware.</param>
		public TiFirmware(Stream stream) : this(Bytes.FromStream(stream)) { }

		/// <summary>
		/// Create a new firmware object from a file.
		/// </summary>
		/// <param name="file">The full path of the firmware file.</param>
		public TiFirmware(string file) : this(Bytes.FromFile(file)) { }

		/// <summary>
		/// Search the firmware's first flashable section for legacy info to retrieve.<br/>
		/// (not functional in COFF format)
		/// </summary>
		/// <param name="result">The legacy info found.</param>
		/// <returns>True if found, false otherwise.</returns>
		public bool FindLegacyInfo(out InfoView result)
		{
			result = null;

			foreach (var section in this.Sections)
			{
				// offset is found within the section's bytes, and its distance from section.Offset,
				// halved to words, is added to section.Address. The first sector where that position
				// is at or after the sector start, with 214 more bytes staying within
				// GetSectorAddress + GetSectorLength, yields the InfoView with that sector index.
				if (InfoView.FindOffset(this.Data, section.Offset, section.Length, out var offset))
				{
					for (var i = 0; i < this.Processor.GetNumberOfSectors(); i++)
					{
						if (section.Address + (offset - section.Offset) / 2 < this.Processor.GetSectorAddress(i) || section.Address + (offset - section.Offset + 214) / 2 > this.Processor.GetSectorAddress(i) + this.Processor.GetSectorLength(i)) continue;

						result = new InfoView(this.Data, offset, i);
						return true;
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Implements a Texas Instruments firmware section.
	/// </summary>
	public class TiFirmwareSection
	{
		/// <summary>
		/// Specifies the name of the section.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Specifies the address in RAM of the section.
		/// </summary>
		public int Address { get; private set; }

		/// <summary>
		/// Specifies the offset of this section within the firmware.
		/// </summary>
		public int Offset { get; private set; }

		/// <summary>
		/// Specifies the length of the section.
		/// </summary>
		public int Length { get; private set; }

		/// <summary>
		/// Create a new firmware section.
		/// </summary>
		/// <param name="name">The name of the section.</param>
		/// <param name="address">The address in RAM of the section.</param>
		/// <param name="offset">The offset of this section within the firmware.</param>
		/// <param name="length">The length of the section.</param>
		internal TiFirmwareSection(string name, int address, int offset, int length)
		{
			// Values are stored as given. TiFirmware treats Length as bytes and Address as a word
			// address, and compares Address + Length / 2 against sector bounds.
			this.Name = name;
			this.Address = address;
			this.Offset = offset;
			this.Length = length;
		}
	}
}
