namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Ordinals 0 to 2 follow declaration order; adding a paper size in the middle renumbers the
    /// ones after it.
    /// </summary>
    public enum PaperType
    {
        Letter,
        Legal,
        A4
    }
}
