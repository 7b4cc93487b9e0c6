namespace Selvinex.IO
{
    /// <summary>
    /// Ordinals 0 to 2 follow declaration order; appending new members leaves the existing values
    /// unchanged.
    /// </summary>
    internal enum CanPortErrorCode
    {
        SendFailed,
        ReceiveFailed,
        AcceptFailed
    }
}
