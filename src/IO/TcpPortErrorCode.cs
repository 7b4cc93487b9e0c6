namespace Selvinex.IO
{
    /// <summary>
    /// Has a single member, CheckFailed, with value 0.
    /// </summary>
    internal enum TcpPortErrorCode
    {
        CheckFailed
    }
}
