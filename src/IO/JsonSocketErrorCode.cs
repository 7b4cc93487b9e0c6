namespace Selvinex.IO
{
    /// <summary>
    /// Ordinals 0 to 6 follow declaration order; appending new members leaves the existing values
    /// unchanged.
    /// </summary>
    internal enum JsonSocketErrorCode
    {
        NetworkEthstatusFailed,
        ModuleInfoFailed,
        AdiInfoFailed,
        AdiMetadataFailed,
        AdiDataFailed,
        AdiEnumFailed,
        AdiUpdateFailed
    }
}
