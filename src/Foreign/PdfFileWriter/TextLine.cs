namespace Selvinex.Foreign.PdfFileWriter
{
    public class TextLine
    {
        public double Ascent;
        public double Descent;
        /// <summary>
        /// Descent is added, so it is kept as a positive distance; Ascent 9.5 and Descent 2.5 give
        /// a LineHeight of 12.
        /// </summary>
        public double LineHeight { get { return Ascent + Descent; } }
        public bool EndOfParagraph;

        public TextLine(double Ascent, double Descent, bool EndOfParagraph, TextSeg[] SegArray)
        {
            this.Ascent = Ascent;
            this.Descent = Descent;
            this.EndOfParagraph = EndOfParagraph;
            this.SegArray = SegArray;
        }

        public TextSeg[] SegArray;
    }
}
