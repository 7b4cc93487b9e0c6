namespace Selvinex.SMP
{
    /// <summary>
    /// Byte-sized codes 0 to 3 with explicit values, so keep them fixed.
    /// </summary>
    public enum ModuleConfigurationFileType : byte
    {
        Flash = 0x00,
        GetConfig = 0x01,
        SetConfig = 0x02,
        Program = 0x03
    }
}
