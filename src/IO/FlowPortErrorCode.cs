namespace Selvinex.IO
{
    /// <summary>
    /// Ordinals 0 and 1 follow declaration order; appending new members leaves the existing values
    /// unchanged.
    /// </summary>
    internal enum FlowPortErrorCode
    {
        SendFailed,
        ReceiveFailed
    }
}
