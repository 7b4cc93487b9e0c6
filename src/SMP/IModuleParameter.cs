/*
 * Describes a module configuration file: its header names the file kind, firmware type, format,
 * software and hardware versions and a 32-bit checksum. FileType is byte-sized and Flash is zero,
 * so a default header reads as a flash file.
 */
namespace Selvinex.SMP
{
    public enum ModuleConfigurationFileType : byte
    {
        Flash = 0,
        GetConfig = 1,
        SetConfig = 2,
        Program = 3,
    };

    public struct ModuleConfigurationFileHeader
    {
        public ModuleConfigurationFileType FileType;
        public SmpSwType FirmwareType;
        public ushort FormatVersion;
        public ushort SoftwareVersion;
        public ushort HardwareVersion;
        public uint Checksum;
    }

    public enum ModuleParameterValidity
    {
        Ok = 0,
        NoData = 1,
        WrongLength = 2,
        InvalidValue = 3,
        OutOfRange = 4
    }
}
