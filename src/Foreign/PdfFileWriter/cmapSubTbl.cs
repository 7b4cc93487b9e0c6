using System;

namespace Selvinex.Foreign.PdfFileWriter
{
    public class cmapSubTbl : IComparable<cmapSubTbl>
    {
        public ushort PlatformID;
        public ushort EncodingID;
        public ushort Format;
        public uint Offset;
        public ushort Length;
        public ushort Language;
        public ushort SegCount;
        public cmapSeg[] SegArray;
        public ushort[] GlyphArray;

        public cmapSubTbl() { }

        public cmapSubTbl(ushort PlatformID, ushort EncodingID, ushort Format)
        {
            this.PlatformID = PlatformID;
            this.EncodingID = EncodingID;
            this.Format = Format;
        }

        /// <summary>
        /// Orders by platform, then encoding, then format; the ushort values widen to int, so the
        /// subtraction cannot overflow.
        /// </summary>
        public int CompareTo(cmapSubTbl Other)
        {
            if (PlatformID != Other.PlatformID)
                return PlatformID - Other.PlatformID;

            if (EncodingID != Other.EncodingID)
                return EncodingID - Other.EncodingID;

            return Format - Other.Format;
        }

        public ushort SegCountX2 { get { return (ushort)(2 * SegCount); } }

        /// <summary>
        /// Smallest power of two above SegCount, which equals twice the largest one not above it; 5
        /// segments give 8, and RangeShift is then 10 - 8 = 2.
        /// </summary>
        public ushort SearchRange
        {
            get
            {
                int result = 1;
                while (result <= SegCount)
                    result <<= 1;
                return (ushort)(result);
            }
        }

        public ushort EntrySelector
        {
            get
            {
                int result = 1;
                while ((1 << result) <= SegCount)
                    ++result;
                return (ushort)(result - 1);
            }
        }

        public ushort RangeShift { get { return (ushort)((2 * SegCount) - SearchRange); } }

        /// <summary>
        /// Returns glyph 0 for an unmapped code and for any format other than 0 or 4.
        /// </summary>
        public ushort CharToGlyph(int CharCode)
        {
            if (Format == 0)
            {
                if (CharCode >= 256)
                    return 0;
                return GlyphArray[CharCode];
            }
            else if (Format == 4)
            {
                // Needs SegArray sorted by EndChar. On a miss, the complement is the first segment
                // whose EndChar is above CharCode.
                int idx = Array.BinarySearch(SegArray, new cmapSeg(CharCode));
                if (idx < 0)
                    idx = ~idx;

                cmapSeg Seg = SegArray[idx];

                //need this to work with Symbol and ZapfDingbats fonts
                if (Seg.StartChar >= 0xF000)
                    CharCode += 0xF000;

                if (CharCode < Seg.StartChar)   //we might use the final 0xFFFF segment if CharCode doesnt exist
                    return 0;                   //this happens with Windows1250 and a few others in Courier New

                // unchecked keeps the sum modulo 65536; IDDelta -29 with code 65 gives glyph 36.
                if (Seg.IDRangeOffset == 0)
                    return (ushort)unchecked(Seg.IDDelta + CharCode);

                // IDRangeOffset counts ushort entries from this segment's own slot, and
                // subtracting SegCount - idx rebases it onto GlyphArray. With SegCount 4, idx 1,
                // offset 5 and a code 2 past StartChar, the index is 5 + 2 - 3 = 4.
                return GlyphArray[(int)Seg.IDRangeOffset + CharCode - Seg.StartChar - (SegCount - idx)];
            }
            else
                return 0;
        }
    }

    public class cmapSeg : IComparable<cmapSeg>
    {
        public ushort StartChar;
        public ushort EndChar;
        public short IDDelta;
        public ushort IDRangeOffset;

        public cmapSeg(int StartChar, int EndChar, int IDDelta, int IDRangeOffset)
        {
            this.StartChar = (ushort)StartChar;
            this.EndChar = (ushort)EndChar;
            this.IDDelta = (short)IDDelta;
            this.IDRangeOffset = (ushort)IDRangeOffset;
        }

        public cmapSeg(int EndCount)
        {
            this.EndChar = (ushort)EndCount;
        }

        /// <summary>
        /// Compares by EndChar alone, so the one-argument constructor is enough to build a search
        /// key.
        /// </summary>
        public int CompareTo(cmapSeg Other)
        {
            return EndChar - Other.EndChar;
        }
    }
}
