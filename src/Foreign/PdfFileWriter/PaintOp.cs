namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Selects the operator that ends a path, covering stroke, fill, fill-and-stroke and clip, with
    /// nonzero or even-odd winding variants.
    /// </summary>
    public enum PaintOp
    {
        NoOperator,
        NoPaint,
        Stroke,
        CloseStroke,
        Fill,
        FillEor,
        FillStroke,
        FillStrokeEorr,
        CloseFillStroke,
        CloseFillStrokeEor,
        ClipPathWnr,
        ClipPathEor
    }
}
