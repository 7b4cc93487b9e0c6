namespace Selvinex.IO
{
    /// <summary>
    /// Ordinals 0 to 5 follow declaration order; appending new members leaves the existing values
    /// unchanged.
    /// </summary>
    internal enum IcamSocketErrorCode
    {
        InitializeFailed,
        DeinitializeFailed,
        ResetFailed,
        SendFailed,
        ReceiveFailed,
        QueryFailed
    }
}
