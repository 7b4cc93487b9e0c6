namespace Selvinex.SMP
{
    /// <summary>
    /// Lifecycle of a query: Ready is 0 and is the default, and Pending comes before one of the
    /// final states.
    /// </summary>
    internal enum ProtocolPipeQueryState
    {
        Ready,
        Pending,
        Timeout,
        Skip,
        Success
    }
}
