namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Callback that receives Count bits packed in the low end of Bits, letting the caller write a
    /// variable-width code.
    /// </summary>
    public delegate void WriteBits(int Bits, int Count);
}
