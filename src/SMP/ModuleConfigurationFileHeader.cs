namespace Selvinex.SMP
{
    /// <summary>
    /// Header of a module configuration file. Checksum is stored as a 32-bit value.
    /// </summary>
    public struct ModuleConfigurationFileHeader
    {
        public ModuleConfigurationFileType FileType;
        public SmpSwType FirmwareType;
        public ushort FormatVersion;
        public ushort SoftwareVersion;
        public ushort HardwareVersion;
        public uint Checksum;
    }
}
