namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Ordinals 0 to 7 follow declaration order; values 4 to 7 add clipping to the first four
    /// modes.
    /// </summary>
    public enum TextRendering
    {
        Fill,
        Stroke,
        FillStroke,
        Invisible,
        FillClip,
        StrokeClip,
        FillStrokeClip,
        Clip
    }
}
