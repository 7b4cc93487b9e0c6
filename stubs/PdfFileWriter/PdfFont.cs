// Replacement for the PDF File Writer library: a standard Type1 font (Helvetica family, WinAnsi encoding), measured by its own width table.
using System;
using System.Drawing;

namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Any family name maps to the Helvetica family, which every PDF reader carries, so nothing is
    /// embedded and no GDI is needed. The font holds the characters of WinAnsi codes 32-126 and
    /// 160-255, which are the same as Unicode's there.
    /// </summary>
    public class PdfFont
    {
        // Advance widths in 1/1000 em for codes 32-126, then 160-255 (Adobe's Helvetica and
        // Helvetica-Bold metrics; the oblique faces share them).
        private static readonly short[] RegularWidths =
        {
            278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278,
            556, 556, 556, 556, 556, 556, 556, 556, 556, 556, 278, 278, 584, 584, 584, 556,
            1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722, 778,
            667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556,
            333, 556, 556, 500, 556, 556, 278, 556, 556, 222, 222, 500, 222, 833, 556, 556,
            556, 556, 333, 500, 278, 556, 500, 722, 500, 500, 500, 334, 260, 334, 584, 278,
            333, 556, 556, 556, 556, 260, 556, 333, 737, 370, 556, 584, 333, 737, 333, 400,
            584, 333, 333, 333, 578, 537, 278, 333, 333, 365, 556, 834, 834, 834, 611, 667,
            667, 667, 667, 667, 667, 1000, 722, 667, 667, 667, 667, 278, 278, 278, 278, 722,
            722, 778, 778, 778, 778, 778, 584, 778, 722, 722, 722, 722, 667, 667, 611, 556,
            556, 556, 556, 556, 556, 889, 500, 556, 556, 556, 556, 278, 278, 278, 278, 556,
            556, 556, 556, 556, 556, 556, 584, 611, 556, 556, 556, 556, 500, 556, 500
        };

        private static readonly short[] BoldWidths =
        {
            278, 333, 474, 556, 556, 889, 722, 238, 333, 333, 389, 584, 278, 333, 278, 278,
            556, 556, 556, 556, 556, 556, 556, 556, 556, 556, 333, 333, 584, 584, 584, 611,
            975, 722, 722, 722, 722, 667, 611, 778, 722, 278, 556, 722, 611, 833, 722, 778,
            667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 333, 278, 333, 584, 556,
            333, 556, 611, 556, 611, 556, 333, 611, 611, 278, 278, 556, 278, 889, 611, 611,
            611, 611, 389, 556, 333, 611, 556, 778, 556, 556, 500, 389, 280, 389, 584, 278,
            333, 556, 556, 556, 556, 280, 556, 333, 737, 370, 556, 584, 333, 737, 333, 400,
            584, 333, 333, 333, 611, 556, 278, 333, 333, 365, 556, 834, 834, 834, 611, 722,
            722, 722, 722, 722, 722, 1000, 722, 667, 667, 667, 667, 278, 278, 278, 278, 722,
            722, 778, 778, 778, 778, 778, 584, 778, 722, 722, 722, 722, 667, 667, 611, 556,
            556, 556, 556, 556, 556, 889, 556, 556, 556, 556, 556, 278, 278, 278, 278, 611,
            611, 611, 611, 611, 611, 611, 584, 611, 611, 611, 611, 611, 556, 611, 556
        };

        private readonly PdfDocument document;
        private readonly short[] widths;
        // Height of the font's bounding box in 1/1000 em.
        private readonly int boxHeight;

        public FontStyle FontStyle { get; private set; }

        internal string ResourceName { get; private set; }
        internal string BaseFont { get; private set; }

        private PdfFont(PdfDocument Document, FontStyle FontStyle)
        {
            var bold = (FontStyle & FontStyle.Bold) != 0;
            var italic = (FontStyle & FontStyle.Italic) != 0;

            document = Document;
            widths = bold ? BoldWidths : RegularWidths;
            boxHeight = bold ? 962 + 228 : 931 + 225;
            this.FontStyle = FontStyle;
            BaseFont = "Helvetica" + (bold || italic ? "-" : "") + (bold ? "Bold" : "") + (italic ? "Oblique" : "");
            ResourceName = "F" + (Document.Fonts.Count + 1);
            Document.Fonts.Add(this);
        }

        /// <summary>
        /// The family name and EmbeddedFont are not used: every font is a standard one.
        /// </summary>
        public static PdfFont CreatePdfFont(PdfDocument Document, string FontFamilyName, FontStyle FontStyle, bool EmbeddedFont)
        {
            return new PdfFont(Document, FontStyle);
        }

        /// <summary>
        /// Distance between baselines in user units.
        /// </summary>
        public double LineSpacing(double FontSize)
        {
            return boxHeight * FontSize / 1000 / document.ScaleFactor;
        }

        /// <summary>
        /// The character's advance width in 1/1000 em; throws for a character the font lacks.
        /// </summary>
        public int GetCharInfo(char CharValue)
        {
            var index = Index(CharValue);

            if (index < 0)
                throw new ArgumentException(string.Format("Character U+{0:X4} is not in font {1}", (int)CharValue, BaseFont));

            return widths[index];
        }

        /// <summary>
        /// Width of the text in user units, counting a character the font lacks as '?', as it is drawn.
        /// </summary>
        public double TextWidth(double FontSize, string Text)
        {
            var width = 0;

            foreach (var c in Text)
                width += widths[Index(InFont(c))];

            return width * FontSize / 1000 / document.ScaleFactor;
        }

        internal static char InFont(char CharValue)
        {
            return Index(CharValue) < 0 ? '?' : CharValue;
        }

        private static int Index(char CharValue)
        {
            if (CharValue >= 32 && CharValue <= 126)
                return CharValue - 32;

            return CharValue >= 160 && CharValue <= 255 ? CharValue - 65 : -1;
        }
    }
}
