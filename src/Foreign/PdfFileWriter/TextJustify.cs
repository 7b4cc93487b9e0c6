namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Horizontal alignment for placing text relative to its anchor point; ordinals are 0 to 2 in
    /// declaration order.
    /// </summary>
    public enum TextJustify
    {
        Left,
        Center,
        Right
    }
}
