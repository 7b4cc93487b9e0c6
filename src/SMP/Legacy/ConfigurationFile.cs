/*
 * Reads and writes the legacy configuration file: a binary ConfigurationFileHeader followed by CR
 * LF separated lines of the form 0xCODE = value # name. Load matches each line by its hex code
 * against a fresh RobustConfiguration parameter list and stores the value text through Storage. It
 * records errors or invalid text in Tag, then returns the matched parameters, an optional flash
 * block and a byte-sum checksum. Save builds the lines from Storage and can put an AES-encrypted
 * password line first, keyed by version data and a serial number. It then sums the bytes and
 * writes the header in front. The shorter overloads fill in defaults and pass everything on to
 * these two.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

using Selvinex.Common;
using Selvinex.Flash;

namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// Represents a helper class to access all the methods stored in the configuration file (*.dat).
    /// </summary>
    public static class ConfigurationFile
    {

        #region Constants

        /// <summary>Gets the constant format version number of the configuration file used by this implementation.</summary>
        public const ushort FORMAT_VERSION = 100;

        #endregion

        #region Public methods

        /// <summary>
        /// Reads the configuration file from the specified I/O stream.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> which contains the configuration data.</param>
        /// <param name="header">The header of the configuration file.</param>
        /// <param name="parameters">An array of <see cref="ConfigurationParameter"/> objects parsed from the file.</param>
        /// <param name="flash">Optional flash data contained within the file.</param>
        /// <param name="checksum">Optional checksum contained within the file.</param>
        public static void Load(Stream stream, out ConfigurationFileHeader header, out ConfigurationParameter[] parameters, out SixSettings flash, out uint checksum)
        {
            // The whole stream is buffered from position 0, whatever its current position.
            byte[] charges = new byte[stream.Length];
            stream.Position = 0;
            stream.Read(charges, 0, charges.Length);

            // The header structure is mapped from the first bytes of the buffer.
            header = (ConfigurationFileHeader)Bytes.ToStructure(charges, typeof(ConfigurationFileHeader));

            // A fresh RobustConfiguration supplies the parameter objects that file lines are
            // written into, so nothing from an earlier Load carries over.
            RobustConfiguration robustConfiguration = new RobustConfiguration();

            // Lines are split at CR LF, the same pair Save writes after every line.
            foreach (byte[] parameter in Bytes.Split(charges, new byte[] { 0x0D, 0x0A }, false))
            {
                // Only lines that begin with the characters "0x" are treated as parameters;
                // everything else, the empty rest after the last line break included, is ignored.
                if (parameter.Length > 1 && parameter[0] == '0' && parameter[1] == 'x')
                {
                    // The text after "0x" is split at "=", "#" and "->". For "0x0032 = 2 #
                    // UnitSystem", content[0] is "0032 ", content[1] is " 2 " and content[2] is "
                    // UnitSystem".
                    string[] content = Strings.FromNullTerminated(parameter, 2, parameter.Length - 2).Split(new string[] { "=", "#", "->" }, StringSplitOptions.None);

                    // Codes are parsed as hexadecimal; lines with no value part or an unreadable
                    // code are skipped.
                    if (content.Length >= 2 && UInt16.TryParse(content[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ushort code))
                    {
                        ConfigurationParameter target = robustConfiguration.Parameters.Find(i => (ushort)i.Code == code);

                        // Codes unknown to RobustConfiguration, and the User parameter, are
                        // ignored.
                        if (target != null && target.Code != SmpAdiParamCode.User)
                        {
                            // An empty string Tag marks the parameter as present in the file; only
                            // parameters with a string Tag are returned at the end.
                            target.Tag = String.Empty;

                            // A value part containing "error: " carries a device error code as a
                            // hex byte after "0x". The name of that SmpErrorCode becomes the Tag,
                            // and no value is stored.
                            if (content[1].IndexOf("error: ", StringComparison.InvariantCultureIgnoreCase) >= 0 && Byte.TryParse(content[1].Substring(content[1].IndexOf("0x") + 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte error))
                            {
                                target.Tag = ((SmpErrorCode)error).ToString();

                                // Skip content[1] and change to tag.
                            }
                            else
                            {
                                #region Try

                                try
                                {
                                    // For SerialOptionConnect, a value containing "-1" is stored
                                    // as 4294967295 (UInt32.MaxValue); other values are stored
                                    // trimmed. Text the Storage setter rejects is kept in Tag.
                                    target.Storage = (target.Code == SmpAdiParamCode.SerialOptionConnect && content[1].Contains("-1")) ? UInt32.MaxValue.ToString() : content[1].Trim();
                                }
                                #region Catch

                                catch { target.Tag = content[1].Trim(); }

                                #endregion

                                #endregion

                                // A trailing part containing "error " with a hex byte after "0x"
                                // sets the Tag to that error's name, even though the value was
                                // stored.
                                if (content.Length > 2 && content[2].IndexOf("error ", StringComparison.InvariantCultureIgnoreCase) >= 0 && Byte.TryParse(content[2].Substring(content[2].IndexOf("0x") + 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out error))
                                {
                                    target.Tag = ((SmpErrorCode)error).ToString();
                                }
                                else if (target.Validity != ConfigurationParameterDataValidity.Ok)
                                {
                                    // Otherwise, a value the parameter reports as not valid is
                                    // kept as raw text in Tag, and a valid value leaves Tag empty.
                                    target.Tag = content[1].Trim();
                                }
                            }
                        }
                    }
                }
            }

            // Only parameters whose Tag is a string are returned, which includes every parameter
            // matched by a line above.
            parameters = robustConfiguration.Parameters.FindAll(i => i.Tag is string).ToArray();

            // Flash settings are read from offset 15 only when the buffer is at least 0xe5 (229)
            // bytes long and the byte at 0x0e equals 214; otherwise flash is null.
            flash = (charges.Length >= 0xe5 && charges[0x0e] == 214) ? new SixSettings(charges, 15) : null;

            checksum = 0;

            // The checksum is the plain sum of every byte from offset 0x0c to the end, wrapping on
            // uint overflow. Save sums only the bytes after its header, so the two agree when the
            // header occupies 0x0c bytes.
            for (int i = 0x0c; i < charges.Length; i++)
            {
                checksum += charges[i];
            }
        }
        /// <summary>
        /// Reads the configuration file from the specified I/O stream.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> which contains the configuration data.</param>
        /// <param name="parameters">An array of <see cref="ConfigurationParameter"/> objects parsed from the file.</param>
        public static void Load(Stream stream, out ConfigurationParameter[] parameters)
        {
            // The header, flash and checksum results are discarded.
            Load(stream, out ConfigurationFileHeader header, out parameters, out SixSettings flash, out uint checksum);
        }
        /// <summary>
        /// Reads the configuration file from the specified file.
        /// </summary>
        /// <param name="file">The path of the configuration file.</param>
        /// <param name="header">The header of the configuration file.</param>
        /// <param name="parameters">An array of <see cref="ConfigurationParameter"/> objects parsed from the file.</param>
        /// <param name="flash">Optional flash data contained within the file.</param>
        /// <param name="checksum">Optional checksum contained within the file.</param>
        public static void Load(string file, out ConfigurationFileHeader header, out ConfigurationParameter[] parameters, out SixSettings flash, out uint checksum)
        {
            // The file is closed when Load returns or throws.
            using (FileStream stream = File.OpenRead(file))
            {
                Load(stream, out header, out parameters, out flash, out checksum);
            }
        }
        /// <summary>
        /// Reads the configuration file from the specified file.
        /// </summary>
        /// <param name="file">The path of the configuration file.</param>
        /// <param name="parameters">An array of <see cref="ConfigurationParameter"/> objects parsed from the file.</param>
        public static void Load(string file, out ConfigurationParameter[] parameters)
        {
            Load(file, out ConfigurationFileHeader header, out parameters, out SixSettings flash, out uint checksum);
        }

        /// <summary>
        /// Writes the configuration file with the specified information to the file system.
        /// </summary>
        /// <param name="file">The path of the new configuration file.</param>
        /// <param name="release">The type of the release of the device which created the source data.</param>
        /// <param name="format">The version of the admissible configuration file format.</param>
        /// <param name="software">The version of the current firmware.</param>
        /// <param name="hardware">The version of the current hardware.</param>
        /// <param name="parameters">An array of <see cref="ConfigurationParameter"/> objects provided for writing to the file.</param>
        /// <param name="password">The password used for the ciphering of the version information.</param>
        /// <param name="serial">The serial number of the connection module.</param>
        public static void Save(string file, SmpSwType release, ushort format, ushort software, ushort hardware, ConfigurationParameter[] parameters, string password, uint serial)
        {
            // On a little-endian machine this ushort is written as 0x0D, 0x0A, the CR LF that ends
            // every line and that Load splits on.
            const ushort METADATA_SIZE = 0x0a0d;

            // The data area starts with a line break before any parameter line.
            byte[] content = BitConverter.GetBytes(METADATA_SIZE);

            // The release goes in the high byte and 2 in the low byte, so release 1 gives 0x0102.
            ushort firmware = (ushort)(2 | ((byte)release << 8));

            if (password != null)
            {
                // A hardware version whose tens digit is odd loses 10: 115 gives 105, while 120
                // and 105 stay as they are.
                ushort unencrypedonly = (hardware / 10) % 2 == 1 ? (ushort)(hardware - 10) : hardware;

                // The key material is firmware, format and the adjusted hardware value at two
                // bytes each, then the same three after Bytes.SwapPairs, twelve bytes in all.
                byte[] credentials = Bytes.Combine(BitConverter.GetBytes(firmware), BitConverter.GetBytes(format), BitConverter.GetBytes(unencrypedonly), Bytes.SwapPairs(BitConverter.GetBytes(firmware)), Bytes.SwapPairs(BitConverter.GetBytes(format)), Bytes.SwapPairs(BitConverter.GetBytes(unencrypedonly)));

                // A non-zero serial adds its four bytes; with serial 0, firmware and format are
                // repeated instead, so the key is sixteen bytes either way.
                if (serial != default)
                {
                    credentials = Bytes.Combine(credentials, BitConverter.GetBytes(serial));
                }
                else
                {
                    credentials = Bytes.Combine(credentials, BitConverter.GetBytes(firmware), BitConverter.GetBytes(format));
                }

                // The password is copied null-terminated into a sixteen-byte block before
                // encryption.
                byte[] passphrase = new byte[0x10];
                Strings.ToNullTerminated(password, passphrase);

                // The encrypted block goes into the file as raw bytes after the User code (0x7DDA),
                // not as text, followed by the line break.
                content = Bytes.Combine(content, Encoding.ASCII.GetBytes($"0x{((ushort)SmpAdiParamCode.User).ToString("X4")} = "), new Aes16(credentials).Encrypt(passphrase), BitConverter.GetBytes(METADATA_SIZE));
            }

            foreach (ConfigurationParameter parameter in parameters)
            {
                // Each parameter becomes one ASCII line: a four-digit uppercase hex code, its
                // Storage text, and its code name after "#", which is the layout Load parses. Any
                // character outside ASCII becomes '?'.
                content = Bytes.Combine(content, Encoding.ASCII.GetBytes($"0x{((ushort)parameter.Code).ToString("X4")} = {parameter.Storage} # {parameter.Code.ToString()}"), BitConverter.GetBytes(METADATA_SIZE));
            }

            uint checksum = default;
            // Byte sum of everything that follows the header, wrapping on overflow.
            Array.ForEach(content, i => checksum += i);

            // The header is built last because it carries this checksum; the file type is always
            // SetConfig.
            byte[] header = Bytes.FromStructure(new ConfigurationFileHeader(ConfigurationFileType.SetConfig, release, format, software, hardware, checksum));

            // Any existing file at the path is overwritten.
            File.WriteAllBytes(file, Bytes.Combine(header, content));
        }
        /// <summary>
        /// Writes the configuration file with the specified information to the file system.
        /// </summary>
        /// <param name="file">The path of the new configuration file.</param>
        /// <param name="release">The type of the release of the device which created the source data.</param>
        /// <param name="format">The version of the admissible configuration file format.</param>
        /// <param name="software">The version of the current firmware.</param>
        /// <param name="hardware">The version of the current hardware.</param>
        /// <param name="parameters">An array of <see cref="ConfigurationParameter"/> objects provided for writing to the file.</param>
        /// <param name="password">The password used for the ciphering of the version information.</param>
        public static void Save(string file, SmpSwType release, ushort format, ushort software, ushort hardware, ConfigurationParameter[] parameters, string password)
        {
            // Serial 0 selects the key that repeats firmware and format instead of a serial
            // number.
            Save(file, release, format, software, hardware, parameters, password, default);
        }
        /// <summary>
        ///  Writes the configuration file with the specified information to the file system.
        /// </summary>
        /// <param name="file">The path of the new configuration file.</param>
        /// <param name="release">The type of the release of the device which created the source data.</param>
        /// <param name="format">The version of the admissible configuration file format.</param>
        /// <param name="software">The version of the current firmware.</param>
        /// <param name="hardware">The version of the current hardware.</param>
        /// <param name="parameters">An array of <see cref="ConfigurationParameter"/> objects provided for writing to the file.</param>
        public static void Save(string file, SmpSwType release, ushort format, ushort software, ushort hardware, ConfigurationParameter[] parameters)
        {
            // A null password means no User line (0x7DDA) is written.
            Save(file, release, format, software, hardware, parameters, null, default);
        }
        /// <summary>
        /// Writes the configuration file with the specified information to the file system.
        /// </summary>
        /// <param name="file">The path of the new configuration file.</param>
        /// <param name="parameters">An array of <see cref="ConfigurationParameter"/> objects provided for writing to the file.</param>
        /// <param name="password">The password used for the ciphering of the version information.</param>
        /// <param name="serial">The serial number of the connection module.</param>
        public static void Save(string file, ConfigurationParameter[] parameters, string password, uint serial)
        {
            // The release, software and hardware versions are taken from the parameters being
            // saved.
            ConfigurationParameter type = Array.Find(parameters, i => i.Code == SmpAdiParamCode.SwType), software = Array.Find(parameters, i => i.Code == SmpAdiParamCode.SwVersionOptionConnect), hardware = Array.Find(parameters, i => i.Code == SmpAdiParamCode.HwVersionOptionConnect);

            // A missing parameter, or one of another class, gives 0. The release keeps only the
            // low byte of Number, and the format is always FORMAT_VERSION.
            Save(file, (type is ParameterEnumeration) ? (SmpSwType)(byte)(type as ParameterEnumeration).Number : default, FORMAT_VERSION, (ushort)((software is ParameterUInt16Version) ? (software as ParameterUInt16Version).Value : default), (ushort)((hardware is ParameterUInt16Version) ? (hardware as ParameterUInt16Version).Value : default), parameters, password, serial);
        }
        /// <summary>
        /// Without a serial, the password key repeats firmware and format instead.
        /// </summary>
        public static void Save(string file, ConfigurationParameter[] parameters, string password)
        {
            Save(file, parameters, password, default);
        }
        /// <summary>
        /// Writes the parameter lines without a password line.
        /// </summary>
        public static void Save(string file, ConfigurationParameter[] parameters)
        {
            Save(file, parameters, null, default);
        }

        #endregion
    }
}
