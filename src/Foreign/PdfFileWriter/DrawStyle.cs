namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Combinable style bits starting at 4; Normal is 0, so it means no bits set and never appears
    /// inside a combination.
    /// </summary>
    public enum DrawStyle
    {
        Normal = 0,
        Underline = 4,
        Strikeout = 8,
        Subscript = 0x10,
        Superscript = 0x20
    }
}
