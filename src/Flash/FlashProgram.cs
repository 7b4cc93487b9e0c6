/*
 * Parses a firmware image into sections, each with a word address, a byte offset into the copied
 * data and a byte length. A file whose first 16-bit word isn't 0xC2 is read as a raw flash dump;
 * any other file is read as a COFF object. The constructor sets every property in one pass:
 * sections first, then target chip and entry point, then the flash sectors the sections touch.
 * FindInfo relies on those results. The static helpers map a chip and sector index onto two sector
 * tables whose rows run from sector A at the top of flash downward. CreateBootloader turns an
 * embedded boot resource into a flat boot stream.
 */
using Selvinex.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
namespace Selvinex.Flash
{
    public class FlashProgram
    {
        public byte[] Data { get; private set; }
        public FlashProgramTargetProcessor Processor { get; private set; }
        public FlashProgramSection[] Sections { get; private set; }
        public int Length { get; private set; }
        public uint EntryPoint { get; private set; }
        public uint SectorMask { get; private set; }
        public string SectorList { get; private set; }
        public int SectorCount { get; private set; }
        /// <summary>
        /// A raw dump's first section (J) sits at offset 0, while kept COFF sections need an offset
        /// above 0, so a non-zero first offset marks COFF.
        /// </summary>
        public bool CoffFormat { get { return Sections[0].Offset != 0; } }
        public FlashProgram(byte[] data)
        {
            // Cloned so that later changes to the caller's array can't alter the parsed or
            // extracted data.
            Data = (byte[])data.Clone();
            var sections = new List<FlashProgramSection>();
            // Anything not starting with 0xC2 is taken as a dump of the whole F281x flash.
            if (BitConverter.ToUInt16(Data, 0) != 0xC2)
            {
                Processor = FlashProgramTargetProcessor.F281x;
                // Walking from the last sector down puts J (lowest base, 0x3D8000) at offset 0 and
                // A last, so the dump is ordered by rising address. Word lengths are doubled to
                // bytes: 0x20000 words in all, so Length ends at 0x40000.
                for (int sector = GetSectorCount(Processor) - 1; sector >= 0; sector--)
                {
                    sections.Add(new FlashProgramSection(GetSectorChar(sector).ToString(), GetSectorAddress(Processor, sector), Length, (int)GetSectorLength(Processor, sector) * 2));
                    Length += sections[sections.Count - 1].Length;
                }
                Sections = sections.ToArray();
                // Reads the words 20 and 18 bytes before the end as high and low halves, then
                // halves the sum: 0x0001 and 0x2000 give 0x12000 / 2 = 0x9000. Input shorter than
                // Length throws from BitConverter here.
                EntryPoint = (UInt32)((BitConverter.ToUInt16(Data, Length - 20) << 16 | BitConverter.ToUInt16(Data, Length - 18))) / 2;
            }
            else
            {
                if (BitConverter.ToUInt16(Data, 0x10) != 28) throw new ErrorInfo(Localizer.GetString(TEXT_NO_ENTRY_POINT));
                if (BitConverter.ToUInt16(Data, 0x14) != 0x9D) throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_TARGET_PROCESSOR));
                // String table position: the value at 8 plus 18 bytes for each of the count stored
                // at 12.
                var strings = BitConverter.ToInt32(Data, 8) + BitConverter.ToInt32(Data, 12) * 18;
                // Section headers are 48 bytes each, starting at 0x32, just past the 28-byte block
                // checked above; their count is the word at offset 2.
                for (UInt16 sect = 0; sect < BitConverter.ToUInt16(Data, 2); sect++)
                {
                    // The size field counts 16-bit words, so it is doubled to bytes. The offset is
                    // a byte position in Data.
                    var length = BitConverter.ToInt32(Data, sect * 48 + 0x42) * 2;
                    var offset = BitConverter.ToInt32(Data, sect * 48 + 0x46);
                    // Only sections with data, a file position and none of the flag bits 0x13 are
                    // kept. The rest add nothing to Length.
                    if (length > 0 && offset > 0 && (BitConverter.ToUInt32(Data, sect * 48 + 0x5A) & 19) == 0)
                    {
                        var address = BitConverter.ToUInt32(Data, sect * 48 + 0x3E);
                        var name = Strings.FromNullTerminated(Data, sect * 48 + 0x32, 8);
                        // An empty 8-byte inline name falls back to a name in the string table, at
                        // the value stored 4 bytes into the header, read up to 255 bytes.
                        if (name == string.Empty) name = Strings.FromNullTerminated(Data, (strings + BitConverter.ToInt32(Data, sect * 48 + 0x36)), 255);
                        sections.Add(new FlashProgramSection(name, address, offset, length));
                        Length += length;
                    }
                }
                if (sections.Count > 0) Sections = sections.ToArray();
                else throw new ErrorInfo(Localizer.GetString(TEXT_NO_FLASHABLE_DATA));
                // The COFF entry point is used as stored, not halved like the raw-dump one.
                EntryPoint = BitConverter.ToUInt32(Data, 0x26);
                Processor = FlashProgramTargetProcessor.Unknown;
                foreach (FlashProgramSection section in Sections)
                {
                    // A section at or above 0x3D8000 (lowest F281x base) and below 0x3E8000
                    // (lowest F28035 base) can only lie in F281x flash, so that settles the chip.
                    if (section.Address >= flashF281X[flashF281X.GetLength(0) - 1, 0] && section.Address < flashF28035[flashF28035.GetLength(0) - 1, 0])
                    {
                        Processor = FlashProgramTargetProcessor.F281x;
                        break;
                    }
                }
                if (Processor == FlashProgramTargetProcessor.Unknown)
                {
                    string string_constant = string.Empty;
                    // Otherwise the string table is scanned. Its first 32-bit value is taken as
                    // its size including those 4 bytes. A string is tested only when its zero
                    // terminator is reached, so a final unterminated string is never tested, and
                    // "2803x" wins over "2812" within one string.
                    for (int index = 0; index < BitConverter.ToInt32(Data, strings) - 4; index++)
                    {
                        if (Data[index + strings + 4] == 0)
                        {
                            if (string_constant.Contains("2803x"))
                            {
                                Processor = FlashProgramTargetProcessor.F28035;
                                break;
                            }
                            else if (string_constant.Contains("2812"))
                            {
                                Processor = FlashProgramTargetProcessor.F281x;
                                break;
                            }
                            string_constant = string.Empty;
                        }
                        else
                        {
                            string_constant += (char)Data[index + strings + 4];
                        }
                    }
                }
                if (Processor == FlashProgramTargetProcessor.Unknown) throw new ErrorInfo(Localizer.GetString(TEXT_UNKNOWN_TARGET_PROCESSOR));
            }
            // A sector is marked when some section's word range [Address, Address + Length/2)
            // starts in it, ends in it or covers it. Example: 0x2000 bytes at 0x3F5000 end at
            // 0x3F6000, which is A's base and fails the strict >, so only B is marked (mask 0x2,
            // list "B"). Raw dumps mark every sector.
            for (int sector=0; sector < GetSectorCount(Processor); sector++)
            {
                bool assigned = false;
                foreach (var section in Sections)
                {
                    var flash_base = GetSectorAddress(Processor, sector);
                    var flash_length = GetSectorLength(Processor, sector);
                    if (section.Address >= flash_base && section.Address < flash_base + flash_length ||
                        section.Address + section.Length / 2 > flash_base && section.Address + section.Length / 2 <= flash_base + flash_length ||
                        section.Address < flash_base && section.Address + section.Length / 2 > flash_base + flash_length)
                    {
                        assigned = true; break;
                    }
                }
                if (assigned)
                {
                    SectorMask |= (uint)1 << sector;
                    // SectorList starts null and stays null when no sector is marked.
                    SectorList += GetSectorChar(sector);
                    SectorCount++;
                }
            }
        }
        public FlashProgram(Stream stream) : this(Bytes.FromStream(stream)) { }
        public FlashProgram(string file) : this(Bytes.FromFile(file)) { }
        /// <summary>
        /// Returns the first block found, scanning sections in order, paired with the first sector
        /// from A on that passes the test below. Returns null when nothing matches.
        /// </summary>
        public InfoView FindInfo()
        {
            foreach (var section in Sections)
            {
                int offset;
                // The returned offset is used as a position in Data, so its distance from
                // section.Offset is added to twice the section address (a byte address).
                if (InfoView.FindOffset(Data, section.Offset, section.Length, out offset))
                {
                    for (int sector = 0; sector < GetSectorCount(Processor); sector++)
                    {
                        var flash_base = GetSectorAddress(Processor, sector);
                        var flash_length = GetSectorLength(Processor, sector);
                        // Compared in bytes: the match position must be at or above twice the
                        // sector base, and that position plus 214 must stay within twice the
                        // sector's end.
                        if (section.Address * 2L + offset - section.Offset >= flash_base * 2L &&
                            section.Address * 2L + offset - section.Offset + 214L <= (flash_base + (long)flash_length) * 2L)
                        {
                            return new InfoView(Data, offset, sector);
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Resource name: the namespace plus the upper-cased chip name plus ".boot", such as
        /// Selvinex.Flash.F28035.boot. F281x becomes F281X. The resource goes through the
        /// constructor, so it must itself parse as a dump or COFF image.
        /// </summary>
        public static byte[] CreateBootloader(FlashProgramTargetProcessor processor)
        {
            Type type = typeof(FlashProgram);
            var flashprog = new FlashProgram(Utils.FindResource(Assembly.GetAssembly(type), type.FullName.Replace(type.Name, string.Format("{0}.boot", processor.ToString().ToUpper()))));
            // 2-byte key, 16 zero bytes and a 4-byte entry point make 22 bytes, and each section
            // adds 6 header bytes plus its data. Using 0x18 leaves two zero bytes at the end: two
            // 0x100-byte sections give 0x200 + 12 + 24 = 0x224.
            var length = flashprog.Length + flashprog.Sections.Length * 6 + 0x18;
            var buffer = new byte[length];
            // The stream writes into the fixed buffer and can't grow.
            var stream = new BinaryWriter(new MemoryStream(buffer, true));
            stream.Write((ushort)0x08AA); stream.Seek(0x10, SeekOrigin.Current);
            // The 16-bit halves are swapped, so 0x003F7FF6 is written as 0x7FF6003F and its high
            // half 0x003F lands first in the little-endian output.
            stream.Write((UInt32)((flashprog.EntryPoint >> 16) | (flashprog.EntryPoint << 16)));
            foreach (var item in flashprog.Sections)
            {
                // Each block is its length in words, its address with halves swapped, then the raw
                // section bytes.
                stream.Write((UInt16)(item.Length / 2));
                stream.Write((uint)((item.Address >> 16) | (item.Address << 16)));
                stream.Write(Bytes.Extract(flashprog.Data, item.Offset, item.Length));
            }
            return buffer;
        }
        /// <summary>
        /// All three chip values give the same address. Any other value, such as Unknown, throws
        /// NotImplementedException, as in the three lookups below.
        /// </summary>
        public static uint GetOtpAddress(FlashProgramTargetProcessor processor)
        {
            switch (processor)
            {
                case FlashProgramTargetProcessor.F281X: return 0x3D7800;
                case FlashProgramTargetProcessor.F281x: return 0x3D7800;
                case FlashProgramTargetProcessor.F28035: return 0x3D7800;
            }
            throw new NotImplementedException();
        }
        /// <summary>
        /// The sector index selects a table row, and an index past the chip's count throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static uint GetSectorAddress(FlashProgramTargetProcessor processor, int sector)
        {
            switch (processor)
            {
                case FlashProgramTargetProcessor.F281X: return flashF281X[sector, 0];
                case FlashProgramTargetProcessor.F281x: return flashF281X[sector, 0];
                case FlashProgramTargetProcessor.F28035: return flashF28035[sector, 0];
            }
            throw new NotImplementedException();
        }
        /// <summary>
        /// The length is in 16-bit words, not bytes.
        /// </summary>
        public static uint GetSectorLength(FlashProgramTargetProcessor processor, int sector)
        {
            switch (processor)
            {
                case FlashProgramTargetProcessor.F281X: return flashF281X[sector, 1];
                case FlashProgramTargetProcessor.F281x: return flashF281X[sector, 1];
                case FlashProgramTargetProcessor.F28035: return flashF28035[sector, 1];
            }
            throw new NotImplementedException();
        }
        public static int GetSectorCount(FlashProgramTargetProcessor processor)
        {
            switch (processor)
            {
                case FlashProgramTargetProcessor.F281X: return flashF281X.GetLength(0);
                case FlashProgramTargetProcessor.F281x: return flashF281X.GetLength(0);
                case FlashProgramTargetProcessor.F28035: return flashF28035.GetLength(0);
            }
            throw new NotImplementedException();
        }
        /// <summary>
        /// The total is in words: 0x20000 for F281x and 0x10000 for F28035.
        /// </summary>
        public static uint GetFlashSize(FlashProgramTargetProcessor processor)
        {
            uint size = 0;
            for (int sector = 0; sector < GetSectorCount(processor); sector++)
            {
                size += GetSectorLength(processor, sector);
            }
            return size;
        }
        /// <summary>
        /// There is no range check: 0 gives 'A' and 10 gives 'K'.
        /// </summary>
        public static char GetSectorChar(int sector)
        {
            return (char)('A' + sector);
        }
        // Localized Texts
        static readonly LocalizerText TEXT_NO_ENTRY_POINT = (LocalizerText)("No entry point found in the COFF structure!", "Kein Einstiegspunkt in der COFF-Struktur gefunden!");
        /// <summary>
        /// Each text holds an English and a German message for Localizer.
        /// </summary>
        static readonly LocalizerText TEXT_WRONG_TARGET_PROCESSOR = (LocalizerText)("Unsupported target processor of the COFF structure!", "Nicht unterstützter Zielprozessor der COFF-Struktur!");
        static readonly LocalizerText TEXT_NO_FLASHABLE_DATA = (LocalizerText)("No flashable data sections available in the COFF structure!", "Keine flashbaren Datensektionen in der COFF-Struktur verfügbar!");
        static readonly LocalizerText TEXT_UNKNOWN_TARGET_PROCESSOR = (LocalizerText)("Unknown target processor of the flash program!", "Unbekannter Zielprozessor des Flash-Programms!");
        /// <summary>
        /// Rows are {base word address, length in words} from A at the top downward. The row index
        /// is the sector number, the SectorMask bit and the letter offset from 'A'.
        /// </summary>
        static readonly uint[,] flashF281X =
        {
            { 0x3F6000, 0x2000 },   // A 8 kword
            { 0x3F4000, 0x2000 },   // B 8 kword
            { 0x3F0000, 0x4000 },   // C 16 kword
            { 0x3EC000, 0x4000 },   // D 16 kword
            { 0x3E8000, 0x4000 },   // E 16 kword
            { 0x3E4000, 0x4000 },   // F 16 kword
            { 0x3E0000, 0x4000 },   // G 16 kword
            { 0x3DC000, 0x4000 },   // H 16 kword
            { 0x3DA000, 0x2000 },   // I 8 kword
            { 0x3D8000, 0x2000 }    // J 8 kword
        };
        /// <summary>
        /// Eight equal sectors. The base of its last row is the upper bound of the range only F281x
        /// flash covers.
        /// </summary>
        static readonly uint[,] flashF28035 =
        {
            { 0x3F6000, 0x2000 },   // A 8 kword
            { 0x3F4000, 0x2000 },   // B 8 kword
            { 0x3F2000, 0x2000 },   // C 8 kword
            { 0x3F0000, 0x2000 },   // D 8 kword
            { 0x3EE000, 0x2000 },   // E 8 kword
            { 0x3EC000, 0x2000 },   // F 8 kword
            { 0x3EA000, 0x2000 },   // G 8 kword
            { 0x3E8000, 0x2000 },   // H 8 kword
        };
    }
    /// <summary>
    /// Describes one loadable block; only code in this assembly creates it.
    /// </summary>
    public class FlashProgramSection
    {
        public string Name { get; private set; }
        /// <summary>
        /// Address counts 16-bit words while Length counts bytes, so the word span is Length / 2.
        /// </summary>
        public UInt32 Address { get; private set; }
        public int Offset { get; private set; }
        public int Length { get; private set; }
        internal FlashProgramSection(string name, UInt32 address, int offset, int length)
        {
            Name = name;
            Address = address;
            Offset = offset;
            Length = length;
        }
    }
}
