using System;

namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Fields follow the order of the TrueType 'head' table.
    /// </summary>
    public class headTable
    {
        public uint TableVersion;
        public uint FontRevision;
        public uint ChecksumAdjustment;
        public uint MagicNumber;
        public ushort Flags;
        public ushort UnitsPerEm;
        public long TimeCreated;
        public long TimeModified;
        public short xMin;
        public short yMin;
        public short xMax;
        public short yMax;
        public ushort MacStyle;
        public ushort LowestRecPPEM;
        public short FontDirectionHint;
        /// <summary>
        /// 0 selects short 'loca' offsets and 1 selects long ones.
        /// </summary>
        public short IndexToLocFormat;
        public short glyphDataFormat;
    }

    /// <summary>
    /// Fields follow the order of the TrueType 'hhea' table; Descender is normally negative.
    /// </summary>
    public class hheaTable
    {
        public uint TableVersion;
        public short Ascender;
        public short Descender;
        public short LineGap;
        public ushort advanceWidthMax;
        public short minLeftSideBearing;
        public short minRightSideBearing;
        public short xMaxExtent;
        public short caretSlopeRise;
        public short caretSlopeRun;
        public short caretOffset;
        public short Reserved1;
        public short Reserved2;
        public short Reserved3;
        public short Reserved4;
        public short metricDataFormat;
        /// <summary>
        /// Glyphs at or above this index reuse the last advance width.
        /// </summary>
        public ushort numberOfHMetrics;
    }

    /// <summary>
    /// Fields follow the order of the TrueType 'maxp' table that includes the extended counts.
    /// </summary>
    public class maxpTable
    {
        public uint TableVersion;
        public ushort numGlyphs;
        public ushort maxPoints;
        public ushort maxContours;
        public ushort maxCompositePoints;
        public ushort maxCompositeContours;
        public ushort maxZones;
        public ushort maxTwilightPoints;
        public ushort maxStorage;
        public ushort maxFunctionDefs;
        public ushort maxInstructionDefs;
        public ushort maxStackElements;
        public ushort maxSizeOfInstructions;
        public ushort maxComponentElements;
        public ushort maxComponentDepth;
    }

    public class Glyph : IComparable<Glyph>
    {
        public int GlyphCode;
        public byte[] GlyphData;
        public ushort AdvanceWidth;
        public short LeftSideBearing;
        public bool Composite;

        public Glyph(int GlyphCode)
        {
            this.GlyphCode = GlyphCode;
        }

        /// <summary>
        /// Sorts glyphs by GlyphCode; the subtraction expects non-negative codes.
        /// </summary>
        public int CompareTo(Glyph Other)
        {
            return GlyphCode - Other.GlyphCode;
        }
    }
}
