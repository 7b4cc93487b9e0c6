namespace Selvinex.SMP
{
    /// <summary>
    /// Ordinals 0 to 5 follow declaration order; appending new members leaves the existing values
    /// unchanged.
    /// </summary>
    internal enum ProtocolSocketErrorCode
    {
        InitializeFailed,
        DeinitializeFailed,
        ResetFailed,
        SendFailed,
        ReceiveFailed,
        QueryFailed
    }
}
