namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Bit flags combined with OR, so each member must keep its own single bit; MoreComponents
    /// (0x0020) being set means another component follows.
    /// </summary>
    public enum CompFlag
    {
        Arg1AndArg2AreWords = 0x0001,
        ArgsAreXYValues = 0x0002,
        RoundXYToGrid = 0x0004,
        WeHaveAScale = 0x0008,
        Reserve = 0x0010,
        MoreComponents = 0x0020,
        WeHaveXYScale = 0x0040,
        WeHave2By2 = 0x0080,
        WeHaveInstructions = 0x0100,
        UseMyMetrics = 0x0200,
        OverlapCompound = 0x0400,
        ScaledComponentOffset = 0x0800,
        UnscaledComponentOffset = 0x1000
    }
}
