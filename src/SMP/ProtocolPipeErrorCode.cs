namespace Selvinex.SMP
{
    /// <summary>
    /// Ordinals 0 to 3 follow declaration order; appending new members leaves the existing values
    /// unchanged.
    /// </summary>
    internal enum ProtocolPipeErrorCode
    {
        NoMessageExchange,
        NoResponse,
        QueryDropped,
        ErrorResponse
    }
}
