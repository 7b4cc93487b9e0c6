namespace Selvinex.SMP.Legacy {
    /// <summary>
    /// Backed by byte, so each value fits in a single byte. The values 0 to 3 follow declaration
    /// order.
    /// </summary>
    public enum ConfigurationFileType : byte
    {
        Flash,
        GetConfig,
        SetConfig,
        Program
    }
}
