namespace Selvinex.IO
{
    /// <summary>
    /// Ordinals 0 to 4 follow declaration order; appending new members leaves the existing values
    /// unchanged.
    /// </summary>
    internal enum SiemensProfibusErrorCode
    {
        MasterNotReady,
        SlaveNotReady,
        WriteDataTimeout,
        ReadDataTimeout,
        SetModeTimeout
    }
}
