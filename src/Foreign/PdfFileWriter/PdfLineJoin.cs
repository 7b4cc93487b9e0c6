namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Ordinals 0, 1 and 2 follow declaration order; changing that order changes the join style
    /// each value selects.
    /// </summary>
    public enum PdfLineJoin
    {
        Miter,
        Round,
        Bevel
    }
}
