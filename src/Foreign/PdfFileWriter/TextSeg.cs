namespace Selvinex.Foreign.PdfFileWriter
{
    public class TextSeg
    {
        public PdfFont Font;
        public double FontSize;
        public DrawStyle DrawStyle;
        public System.Drawing.Color FontColor;

        public double SegWidth;
        public int SpaceCount;
        public string Text;

        /// <summary>
        /// Leaves Font and Text null, unlike the other constructors, which set Text to an empty
        /// string.
        /// </summary>
        public TextSeg() { }

        public TextSeg(PdfFont Font, double FontSize)
        {
            this.Font = Font;
            this.FontSize = FontSize;
            this.DrawStyle = DrawStyle.Normal;
            this.FontColor = System.Drawing.Color.Empty;
            this.Text = string.Empty;
        }

        public TextSeg(PdfFont Font, double FontSize, DrawStyle DrawStyle)
        {
            this.Font = Font;
            this.FontSize = FontSize;
            this.DrawStyle = DrawStyle;
            this.FontColor = System.Drawing.Color.Empty;
            this.Text = string.Empty;
        }

        public TextSeg(PdfFont Font, double FontSize, System.Drawing.Color FontColor)
        {
            this.Font = Font;
            this.FontSize = FontSize;
            this.FontColor = FontColor;
            this.DrawStyle = DrawStyle.Normal;
            this.Text = string.Empty;
        }

        public TextSeg(PdfFont Font, double FontSize, DrawStyle DrawStyle, System.Drawing.Color FontColor)
        {
            this.Font = Font;
            this.FontSize = FontSize;
            this.DrawStyle = DrawStyle;
            this.FontColor = FontColor;
            this.Text = string.Empty;
        }

        /// <summary>
        /// Copies only the style; Text starts empty, and SegWidth and SpaceCount start at zero.
        /// </summary>
        public TextSeg(TextSeg CopySeg)
        {
            this.Font = CopySeg.Font;
            this.FontSize = CopySeg.FontSize;
            this.DrawStyle = CopySeg.DrawStyle;
            this.FontColor = CopySeg.FontColor;
            this.Text = string.Empty;
        }

        /// <summary>
        /// Compares style only, never Text or width, so segments holding different text still count
        /// as equal. FontSize must match exactly as a double.
        /// </summary>
        public bool IsEqual(TextSeg Other)
        {
            // Color equality also checks named-colour state, so Color.Black and
            // Color.FromArgb(255, 0, 0, 0) are not equal here.
            return Font == Other.Font
                && FontSize == Other.FontSize
                && DrawStyle == Other.DrawStyle
                && FontColor == Other.FontColor;
        }

        public bool IsEqual(PdfFont Font, double FontSize, DrawStyle DrawStyle, System.Drawing.Color FontColor)
        {
            return this.Font == Font
                && this.FontSize == FontSize
                && this.DrawStyle == DrawStyle
                && this.FontColor == FontColor;
        }
    }
}
