namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Ordinals follow declaration order; the lower-case cm and mm are real member names and must
    /// be used exactly as written.
    /// </summary>
    public enum UnitOfMeasure
    {
        Point,
        Inch,
        cm,
        mm
    }
}
