namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Font descriptor bits; gaps such as 0x10 and 0x80 to 0x8000 are unused, and AllCap starts the
    /// high bits at 0x10000.
    /// </summary>
    public enum PdfFontFlags
    {
        None = 0,
        FixedPitch = 1,
        Serif = 2,
        Symbolic = 4,
        Script = 8,
        Nonsymbolic = 0x20,
        Italic = 0x40,
        AllCap = 0x10000,
        SmallCap = 0x20000,
        ForceBold = 0x40000
    }
}
