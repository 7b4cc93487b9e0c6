using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

using Selvinex.Common;


namespace Selvinex.SMP.Legacy {
	/// <summary>
	/// Header in front of the saved data, written and read through FromStructure and ToStructure,
	/// so field order and types fix the file layout.
	/// </summary>
	public struct ConfigurationFileHeader {
		public ConfigurationFileType Type;
		public SmpSwType Release;
		public ushort Format;
		public ushort Software;
		public ushort Hardware;
		public uint Checksum;

		public ConfigurationFileHeader(ConfigurationFileType type, SmpSwType release, ushort format, ushort software, ushort hardware, uint checksum) {
			this.Type = type;
			this.Release = release;
			this.Format = format;
			this.Software = software;
			this.Hardware = hardware;
			this.Checksum = checksum;
		}
	}


	public static class ConfigurationFile {
		public const ushort FORMAT_VERSION = 100;


		/// <summary>
		/// Reads the whole stream into memory; only lines starting with "0x" and a hex code known
		/// to RobustConfiguration are parsed, and the User code is skipped.
		/// </summary>
		public static void Load(Stream stream, out ConfigurationFileHeader header, out ConfigurationParameter[] parameters, out Flash.SixSettings flash, out uint checksum) {
			byte[] bytes = new byte[stream.Length];
			stream.Position = 0;
			stream.Read(bytes, 0, bytes.Length);

			header = (ConfigurationFileHeader)Bytes.ToStructure(bytes, typeof(ConfigurationFileHeader));
			RobustConfiguration configuration = new RobustConfiguration();

			foreach (byte[] array in bytes.Split(new byte[] { 0x0D, 0x0A }, false)) {
				// Bytes 0x30 0x78 are the ASCII text "0x".
				if (array.Length >= 2 && array[0] == 0x30 && array[1] == 0x78) // '0x'
				{
					ConfigurationParameter parameter;
					// A line splits into code, value, and an optional comment or error part after
					// "#" or "->".
					string[] tokens = Strings.FromNullTerminated(array, 2, array.Length - 2).Split(new[] { "=", "#", "->" }, StringSplitOptions.None);
					ushort codevalue;
					if (tokens.Length >= 2 && ushort.TryParse(tokens[0].Trim(), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out codevalue) && (parameter = configuration.Parameters.Find(param => param.Code == (SmpAdiParamCode)codevalue)) != null && parameter.Code != SmpAdiParamCode.User) {
						// An empty Tag marks the parameter as present in the file; untouched
						// parameters keep a non-string Tag and are filtered out below.
						parameter.Tag = string.Empty;

						byte errorvalue;
						if (tokens[1].IndexOf("error: ", StringComparison.InvariantCultureIgnoreCase) >= 0 && byte.TryParse(tokens[1].Substring(tokens[1].IndexOf("0x") + 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out errorvalue)) parameter.Tag = ((SmpErrorCode)errorvalue).ToString();
						else {
							try {
								// For SerialOptionConnect a value containing "-1" is stored as
								// uint.MaxValue; text the Storage setter rejects is kept in Tag.
								parameter.Storage = ((parameter.Code == SmpAdiParamCode.SerialOptionConnect && tokens[1].Contains("-1")) ? uint.MaxValue.ToString() : tokens[1].Trim());
							}
							catch { parameter.Tag = tokens[1].Trim(); }

							if (tokens.Length > 2 && tokens[2].IndexOf("error ", StringComparison.InvariantCultureIgnoreCase) >= 0 && byte.TryParse(tokens[2].Substring(tokens[2].IndexOf("0x") + 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out errorvalue)) parameter.Tag = ((SmpErrorCode)errorvalue).ToString();
							else if (parameter.Validity != ConfigurationParameterDataValidity.Ok) parameter.Tag = tokens[1].Trim();
						}
					}
				}
			}

			parameters = configuration.Parameters.FindAll(i => i.Tag is string).ToArray();

			// The flash block is read from offset 15 only when the file has at least 229 bytes and
			// byte 14 is 0xD6.
			flash = (bytes.Length >= 229 && bytes[14] == 0xD6) ? new Flash.SixSettings(bytes, 15) : null;

			checksum = 0;
			// The sum starts at offset 12 and covers everything after that point.
			for (int i = 12; i < bytes.Length; i++) checksum += bytes[i];
		}

		public static void Load(Stream stream, out ConfigurationParameter[] parameters) {
			ConfigurationFileHeader header;
			Flash.SixSettings flash;
			uint checksum;

			Load(stream, out header, out parameters, out flash, out checksum);
		}

		public static void Load(string file, out ConfigurationFileHeader header, out ConfigurationParameter[] parameters, out Flash.SixSettings flash, out uint checksum) {
			using (Stream fs = File.OpenRead(file)) Load(fs, out header, out parameters, out flash, out checksum);
		}

		public static void Load(string file, out ConfigurationParameter[] parameters) {
			ConfigurationFileHeader header;
			Flash.SixSettings flash;
			uint checksum;

			Load(file, out header, out parameters, out flash, out checksum);
		}

		public static void Save(string file, SmpSwType release, ushort format, ushort software, ushort hardware, ConfigurationParameter[] parameters, string password, uint serial) {
			#region Data
			// This value is written as the separator after every entry; Load splits lines on bytes
			// 0x0D 0x0A.
			ushort time = 2573;
			byte[] data = BitConverter.GetBytes(time);

			// Low byte 2, high byte the release; it is used only to build the key.
			ushort header = (ushort)(2 | ((byte)release << 8));

			if (password != null) {
				// When the tens digit of hardware is odd, ten is taken off; 23 becomes 13 while 13
				// becomes 3.
				ushort hw = (ushort)(hardware / 10 % 2 == 1 ? hardware - 10 : hardware);
				byte[] key = Bytes.Combine(
					  BitConverter.GetBytes(header)
					, BitConverter.GetBytes(format)
					, BitConverter.GetBytes(hw)
					, Bytes.SwapPairs(BitConverter.GetBytes(header))
					, Bytes.SwapPairs(BitConverter.GetBytes(format))
					, Bytes.SwapPairs(BitConverter.GetBytes(hw))
				);

				// The serial number goes into the key when it is nonzero; otherwise header and
				// format are added again.
				if (serial != 0) key = Bytes.Combine(key, BitConverter.GetBytes(serial)); else key = Bytes.Combine(key, BitConverter.GetBytes(header), BitConverter.GetBytes(format));

				// The password is put into a 16-byte null-terminated block before encryption.
				byte[] plain = new byte[16];
				Strings.ToNullTerminated(password, plain);

				data = Bytes.Combine(
					  data
					, Encoding.ASCII.GetBytes("0x" + ((ushort)32218).ToString("X4") + " = ")
					, new Common.Aes16(key).Encrypt(plain)
					, BitConverter.GetBytes(time)
				);
			}

			foreach (ConfigurationParameter parameter in parameters) {
				data = Bytes.Combine(
					  data
					, Encoding.ASCII.GetBytes("0x" + ((ushort)parameter.Code).ToString("X4") + " = " + parameter.Storage + " # " + parameter.Code.ToString())
					, BitConverter.GetBytes(time)
				);
			}
			#endregion

			#region Checksum
			uint checksum = 0;
			// The sum covers every data byte, adds without overflow checks, and wraps at 2^32.
			Array.ForEach(data, i => checksum += i);
			#endregion

			File.WriteAllBytes(file, Bytes.Combine(Bytes.FromStructure(new ConfigurationFileHeader(ConfigurationFileType.SetConfig, release, format, software, hardware, checksum)), data));
		}

		public static void Save(string file, SmpSwType release, ushort format, ushort software, ushort hardware, ConfigurationParameter[] parameters, string password) {
			Save(file, release, format, software, hardware, parameters, password, 0);
		}

		public static void Save(string file, SmpSwType release, ushort format, ushort software, ushort hardware, ConfigurationParameter[] parameters) {
			Save(file, release, format, software, hardware, parameters, null, 0);
		}

		public static void Save(string file, ConfigurationParameter[] parameters, string password, uint serial) {
			ConfigurationParameter configuration = Array.Find(parameters, i => i.Code == SmpAdiParamCode.SwType);
			ConfigurationParameter software = Array.Find(parameters, i => i.Code == SmpAdiParamCode.SwVersionOptionConnect);
			ConfigurationParameter hardware = Array.Find(parameters, i => i.Code == SmpAdiParamCode.HwVersionOptionConnect);

			// Header fields come from the parameters; a missing parameter or one of another type
			// gives 0.
			ConfigurationFile.Save(file, (SmpSwType)(byte)(configuration is ParameterEnumeration ? ((ParameterEnumeration)configuration).Number : 0), FORMAT_VERSION, (software is ParameterUInt16Version ? ((ParameterUInt16Version)software).Value : (ushort)0), (hardware is ParameterUInt16Version ? ((ParameterUInt16Version)hardware).Value : (ushort)0), parameters, password, serial);
		}

		public static void Save(string file, ConfigurationParameter[] parameters, string password) {
			Save(file, parameters, password, 0);
		}

		public static void Save(string file, ConfigurationParameter[] parameters) {
			Save(file, parameters, null, 0);
		}
	}
}
