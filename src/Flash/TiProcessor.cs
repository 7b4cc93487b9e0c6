/*
 * Describes the flash sector layout of several processor types and builds a boot image for the
 * types that have one. The constructor validates the type once. The Sectors property then picks
 * that type's table, and the sector queries and GetFlashSize all read through it. CreateBootloader
 * loads an embedded firmware resource named after the type. It serializes the firmware's entry
 * point and sections into one byte array, with the 16-bit halves of each address swapped.
 */
using Selvinex.Common;
using System;
using System.IO;
using System.Linq;

namespace Selvinex.Flash
{
    // https://ti.com/lit/ug/spruge3e/spruge3e.pdf
    public class TiProcessor
    {
        public const int OTP_ADDRESS = 0x3D7800;

        /// <summary>
        /// Each text is an English and German pair; {0} is filled with the processor type or sector
        /// index when the message is built.
        /// </summary>
        private static readonly LocalizerText TEXT_UNSUPPORTED_PROCESSOR = ("The processor with the identifier {0} is not supported!", "Der Prozessor mit der Kennung {0} wird nicht unterstützt!");
        private static readonly LocalizerText TEXT_MISSING_BOOTLOADER = ("There is no bootloader for the processor {0}!", "Es gibt keinen Bootloader für den Prozessor {0}!");
        private static readonly LocalizerText TEXT_WRONG_SECTOR_INDEX = ("The sector index {0} is wrong!", "Der Sektorindex {0} ist falsch!");

        /// <summary>
        /// Each row is { start address, length } of one sector. Rows run from the highest address
        /// down, so index 0 is the top sector and gets the letter A in GetSectorChar.
        /// </summary>
        private static readonly int[,] flashF281X = new int[,]
        {
            { 0x3F6000, 0x2000 },
            { 0x3F4000, 0x2000 },
            { 0x3F0000, 0x4000 },
            { 0x3EC000, 0x4000 },
            { 0x3E8000, 0x4000 },
            { 0x3E4000, 0x4000 },
            { 0x3E0000, 0x4000 },
            { 0x3DC000, 0x4000 },
            { 0x3DA000, 0x2000 },
            { 0x3D8000, 0x2000 },
        };

        private static readonly int[,] flashF28035 = new int[,]
        {
            { 0x3F6000, 0x2000 },
            { 0x3F4000, 0x2000 },
            { 0x3F2000, 0x2000 },
            { 0x3F0000, 0x2000 },
            { 0x3EE000, 0x2000 },
            { 0x3EC000, 0x2000 },
            { 0x3EA000, 0x2000 },
            { 0x3E8000, 0x2000 },
        };

        /// <summary>
        /// The first row is shorter than the others, so this type's flash size is not a whole
        /// multiple of 0x4000.
        /// </summary>
        private static readonly int[,] flashF28069 = new int[,]
        {
            { 0x3F4000, 0x3FF6 },
            { 0x3F0000, 0x4000 },
            { 0x3EC000, 0x4000 },
            { 0x3E8000, 0x4000 },
            { 0x3E4000, 0x4000 },
            { 0x3E0000, 0x4000 },
            { 0x3DC000, 0x4000 },
            { 0x3D8000, 0x4000 },
        };

        private static readonly int[,] flashF28377D = new int[,]
        {
            { 0x0BE000, 0x2000 },
            { 0x0BC000, 0x2000 },
            { 0x0BA000, 0x2000 },
            { 0x0B8000, 0x2000 },
            { 0x0B0000, 0x8000 },
            { 0x0A8000, 0x8000 },
            { 0x0A0000, 0x8000 },
            { 0x098000, 0x8000 },
            { 0x090000, 0x8000 },
            { 0x088000, 0x8000 },
            { 0x086000, 0x2000 },
            { 0x084000, 0x2000 },
            { 0x082000, 0x2000 },
            { 0x080000, 0x2000 },
        };

        private static readonly int[,] flashF28377S = new int[,]
        {
            { 0x0FE000, 0x2000 },
            { 0x0FC000, 0x2000 },
            { 0x0FA000, 0x2000 },
            { 0x0F8000, 0x2000 },
            { 0x0F0000, 0x8000 },
            { 0x0E8000, 0x8000 },
            { 0x0E0000, 0x8000 },
            { 0x0D8000, 0x8000 },
            { 0x0D0000, 0x8000 },
            { 0x0C8000, 0x8000 },
            { 0x0C6000, 0x2000 },
            { 0x0C4000, 0x2000 },
            { 0x0C2000, 0x2000 },
            { 0x0C0000, 0x2000 },
            { 0x0BE000, 0x2000 },
            { 0x0BC000, 0x2000 },
            { 0x0BA000, 0x2000 },
            { 0x0B8000, 0x2000 },
            { 0x0B0000, 0x8000 },
            { 0x0A8000, 0x8000 },
            { 0x0A0000, 0x8000 },
            { 0x098000, 0x8000 },
            { 0x090000, 0x8000 },
            { 0x088000, 0x8000 },
            { 0x086000, 0x2000 },
            { 0x084000, 0x2000 },
            { 0x082000, 0x2000 },
            { 0x080000, 0x2000 },
        };

        private static readonly int[,] flashF280049C = new int[,]
        {
            { 0x09F000, 0x1000 },
            { 0x09E000, 0x1000 },
            { 0x09D000, 0x1000 },
            { 0x09C000, 0x1000 },
            { 0x09B000, 0x1000 },
            { 0x09A000, 0x1000 },
            { 0x099000, 0x1000 },
            { 0x098000, 0x1000 },
            { 0x097000, 0x1000 },
            { 0x096000, 0x1000 },
            { 0x095000, 0x1000 },
            { 0x094000, 0x1000 },
            { 0x093000, 0x1000 },
            { 0x092000, 0x1000 },
            { 0x091000, 0x1000 },
            { 0x090000, 0x1000 },
            { 0x08F000, 0x1000 },
            { 0x08E000, 0x1000 },
            { 0x08D000, 0x1000 },
            { 0x08C000, 0x1000 },
            { 0x08B000, 0x1000 },
            { 0x08A000, 0x1000 },
            { 0x089000, 0x1000 },
            { 0x088000, 0x1000 },
            { 0x087000, 0x1000 },
            { 0x086000, 0x1000 },
            { 0x085000, 0x1000 },
            { 0x084000, 0x1000 },
            { 0x083000, 0x1000 },
            { 0x082000, 0x1000 },
            { 0x081000, 0x1000 },
            { 0x080000, 0x1000 },
        };

        public TiProcessorType Type { get; private set; }


        /// <summary>
        /// Evaluated on every read. A type that passes the constructor's Enum.IsDefined check but
        /// has no table here throws only now, on the first sector query.
        /// </summary>
        private int[,] Sectors
        {
            get
            {
                return Type switch
                {
                    TiProcessorType.F281X => flashF281X,
                    TiProcessorType.F28035 => flashF28035,
                    TiProcessorType.F28069 => flashF28069,
                    TiProcessorType.F28377D => flashF28377D,
                    TiProcessorType.F28377S => flashF28377S,
                    TiProcessorType.F280049C => flashF280049C,
                    _ => throw new ErrorInfo(Localizer.GetString(TEXT_UNSUPPORTED_PROCESSOR, Type))
                };
            }
        }

        public TiProcessor(TiProcessorType type)
        {
            // Type is assigned inside the check so the error message shows the rejected value; an
            // undefined number fails here rather than later.
            if (!Enum.IsDefined(typeof(TiProcessorType), Type = type))
                throw new ErrorInfo(Localizer.GetString(TEXT_UNSUPPORTED_PROCESSOR, Type));
        }

        /// <summary>
        /// Takes a raw 16-bit identifier; any value is cast and then checked by the other
        /// constructor.
        /// </summary>
        public TiProcessor(ushort type) : this((TiProcessorType)type)
        {
        }

        public override string ToString() => Type.ToString();

        public byte[] CreateBootloader()
        {
            // These types have sector tables but no boot image, so they are refused before any
            // resource lookup.
            if (Type == TiProcessorType.F28069 || Type == TiProcessorType.F28377D || Type == TiProcessorType.F28377S || Type == TiProcessorType.F280049C)
                throw new ErrorInfo(Localizer.GetString(TEXT_MISSING_BOOTLOADER, Type));

            // Single throws unless exactly one resource matches the type name.
            var firmware = new TiFirmware(Utils.FindResources($"{Type}.boot").Single());
            // The 24 fixed bytes hold the 2-byte leading value, 16 skipped bytes and the 4-byte
            // entry point, leaving 2 that the header code does not write; each section adds a
            // 6-byte header.
            var data = new byte[firmware.Length + firmware.Sections.Length * 6 + 24];
            var writer = new BinaryWriter(new MemoryStream(data, true));

            writer.Write((ushort)2218);
            // The skipped bytes keep the zeros of the newly allocated array.
            writer.Seek(16, SeekOrigin.Current);
            // Swapping the 16-bit halves makes the little-endian BinaryWriter emit the high word
            // first: an entry point of 0x003F4000 becomes 0x4000003F, written as 3F 00 00 40.
            writer.Write(firmware.EntryPoint >> 16 | firmware.EntryPoint << 16);

            foreach (var section in firmware.Sections)
            {
                // The length is stored as a count of 16-bit words, so a 0x100-byte section is
                // written as 0x80.
                writer.Write((ushort)(section.Length / 2));
                writer.Write(section.Address >> 16 | section.Address << 16);
                writer.Write(firmware.Data.Extract(section.Offset, section.Length));
            }

            // The whole preallocated array is returned, including any bytes the writer never
            // reached.
            return data;
        }

        public int GetNumberOfSectors() => Sectors.GetLength(0);

        public int GetSectorAddress(int index)
        {
            // Only the upper bound is checked here; an index at or past the table length throws
            // ErrorInfo.
            if (index < GetNumberOfSectors())
                return Sectors[index, 0];
            else
                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_SECTOR_INDEX, index));
        }

        public int GetSectorLength(int index)
        {
            if (index < GetNumberOfSectors())
                return Sectors[index, 1];
            else
                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_SECTOR_INDEX, index));
        }

        public char GetSectorChar(int index)
        {
            // 65 is 'A', so index 0 maps to A, 1 to B and so on.
            if (index < GetNumberOfSectors())
                return (char)(index + 65);
            else
                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_SECTOR_INDEX, index));
        }

        public int GetFlashSize()
        {
            var length = 0;

            // Sums every sector length: F28035 gives 8 × 0x2000 = 0x10000, and F28069 gives 0x3FF6
            // + 7 × 0x4000 = 0x1FFF6.
            for (var i = 0; i < GetNumberOfSectors(); i++)
                length += GetSectorLength(i);

            return length;
        }
    }
}
