// Replacement for the PDF File Writer library: a page's content stream (lines and text), kept uncompressed.
using System;
using System.Drawing;
using System.Text;

namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Positions are in the document's unit from the page's lower left corner; font sizes are in
    /// points. The stream is plain ASCII: characters above 127 are written as octal escapes.
    /// </summary>
    public class PdfContents
    {
        private readonly StringBuilder stream = new StringBuilder();
        private readonly double scale;

        public PdfContents(PdfPage Page)
        {
            scale = Page.Document.ScaleFactor;
            Page.Contents.Add(this);
        }

        public void SetColorStroking(Color StrokingColor)
        {
            stream.Append(Rgb(StrokingColor)).Append(" RG\n");
        }

        public void DrawLine(double X1, double Y1, double X2, double Y2)
        {
            stream.AppendFormat("{0} {1} m {2} {3} l S\n", Position(X1), Position(Y1), Position(X2), Position(Y2));
        }

        public double DrawText(PdfFont Font, double FontSize, double PosX, double PosY, Color TextColor, string Text)
        {
            return DrawText(Font, FontSize, PosX, PosY, TextJustify.Left, DrawStyle.Normal, TextColor, Text);
        }

        /// <summary>
        /// Draws one line of text with its baseline at PosY; Justify says whether PosX is its left
        /// end, centre or right end. Returns the text's width.
        /// </summary>
        public double DrawText(PdfFont Font, double FontSize, double PosX, double PosY, TextJustify Justify, DrawStyle DrawStyle, Color TextColor, string Text)
        {
            if (DrawStyle != DrawStyle.Normal)
                throw new NotSupportedException("Only DrawStyle.Normal is supported");

            var width = Font.TextWidth(FontSize, Text);

            if (Justify != TextJustify.Left)
                PosX -= Justify == TextJustify.Center ? width / 2 : width;

            stream.AppendFormat("BT /{0} {1} Tf {2} rg {3} {4} Td (", Font.ResourceName, PdfDocument.Real(FontSize), Rgb(TextColor), Position(PosX), Position(PosY));

            foreach (var c in Text)
            {
                var code = PdfFont.InFont(c);

                if (code > 127)
                    stream.Append('\\').Append(Convert.ToString(code, 8));
                else
                    stream.Append(code == '(' || code == ')' || code == '\\' ? "\\" : "").Append(code);
            }

            stream.Append(") Tj ET\n");
            return width;
        }

        public override string ToString()
        {
            return stream.ToString();
        }

        private string Position(double Value)
        {
            return PdfDocument.Real(Value * scale);
        }

        private static string Rgb(Color Color)
        {
            return string.Format("{0} {1} {2}", PdfDocument.Real(Color.R / 255.0), PdfDocument.Real(Color.G / 255.0), PdfDocument.Real(Color.B / 255.0));
        }
    }
}
