namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Ordinals 0, 1 and 2 follow declaration order; changing that order changes the cap style each
    /// value selects.
    /// </summary>
    public enum PdfLineCap
    {
        Butt,
        Round,
        Square
    }
}
