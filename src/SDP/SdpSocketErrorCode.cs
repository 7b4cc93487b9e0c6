namespace Selvinex.SDP
{
    /// <summary>
    /// Ordinals 0 to 5 follow declaration order; appending new members leaves the existing values
    /// unchanged.
    /// </summary>
    internal enum SdpSocketErrorCode
    {
        InitializeFailed,
        DeinitializeFailed,
        SetCyclicFailed,
        GetCyclicFailed,
        SetAcyclicFailed,
        GetAcyclicFailed
    }
}
