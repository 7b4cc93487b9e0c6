namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Says what to do with the first point of a Bezier: skip it, start a new subpath there, or
    /// draw a line to it.
    /// </summary>
    public enum BezierPointOne
    {
        Ignore,
        MoveTo,
        LineTo
    }
}
