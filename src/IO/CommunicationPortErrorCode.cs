namespace Selvinex.IO
{
    /// <summary>
    /// Failures of the generic open, close and flush operations on a port; ordinals start at 0.
    /// </summary>
    internal enum CommunicationPortErrorCode
    {
        OpenFailed,
        CloseFailed,
        FlushFailed
    }
}
