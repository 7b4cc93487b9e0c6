namespace Selvinex.IO
{
    /// <summary>
    /// Ordinals 0 to 3 follow declaration order, so reordering changes which failure a stored value
    /// names.
    /// </summary>
    internal enum CyclicPortErrorCode
    {
        SendFailed,
        ReceiveFailed,
        WriteFailed,
        ReadFailed
    }
}
