namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Starts at 1, so 0 is not a valid tiling type; the later members follow on as 2 and 3.
    /// </summary>
    public enum TilingType
    {
        Constant = 1,
        NoDistortion,
        ConstantAndFast
    }
}
