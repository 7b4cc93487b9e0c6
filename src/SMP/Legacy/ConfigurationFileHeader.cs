/*
 * Fixed-layout header at the start of a configuration file, holding the file type, release, format
 * and version numbers, and the checksum of the data area.
 */
namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// The header of the configuration file.
    /// </summary>
    public struct ConfigurationFileHeader
    {
        #region Member variables

        /// <summary>
        /// Load and Save map these fields to and from the first bytes of the file through
        /// Bytes.ToStructure and Bytes.FromStructure, so their order and types fix the byte layout.
        /// </summary>
        public ConfigurationFileType Type;
        public SmpSwType Release;
        public ushort Format;
        public ushort Software, Hardware;
        /// <summary>
        /// Save sets this to the wrapping byte sum of everything written after the header.
        /// </summary>
        public uint Checksum;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationFileHeader"/> structure by using the specified arguments.
        /// </summary>
        /// <param name="type">The type of the configuration file.</param>
        /// <param name="release">The type of the release of the device which created the source data.</param>
        /// <param name="format">The version of the admissible configuration file format.</param>
        /// <param name="software">The version of the current firmware.</param>
        /// <param name="hardware">The version of the current hardware.</param>
        /// <param name="checksum">The current checksum of the data area which comes after the header structure.</param>
        public ConfigurationFileHeader(ConfigurationFileType type, SmpSwType release, ushort format, ushort software, ushort hardware, uint checksum)
        {
            Type = type;
            Release = release;
            Format = format;
            Software = software;
            Hardware = hardware;
            Checksum = checksum;
        }

        #endregion
    }
}
