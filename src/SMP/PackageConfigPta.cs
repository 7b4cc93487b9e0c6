using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Selvinex.Common;
using Selvinex.Flash;

namespace Selvinex.SMP
{
	#region Structs
	/// <summary>Structure definition of device parameter for PTA MINI Module software version 4 and above.</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PtaConfigurationDeviceSettings
	{
		/// <summary>
		/// Packs every bit field below into one 32-bit word; each accessor masks the incoming value
		/// so a wide enum value cannot spill into a neighbouring field.
		/// </summary>
		private UInt32 Flags;                               // ..24..17..10...5...
		/// <summary>
		/// Bits 0-4. The setter clears only these five bits before OR-ing, so other fields stay
		/// intact.
		/// </summary>
		public SmpUnitType  UnitSystem                                       // ###------------------
		{ get { return (SmpUnitType)(Flags & (UInt32)0x1F); }
		  set { Flags = (Flags & ~(UInt32)0x1F) | ((byte)value & (UInt32)0x1F); } }
		/// <summary>
		/// Bits 5-9; a value above 31 is truncated by the 0x1F mask before shifting.
		/// </summary>
		public SmpCommModeType  CommMode                                     // -----#####---------
		{ get { return (SmpCommModeType)((Flags >> 5) & (UInt32)0x1F); }
		  set { Flags = (Flags & ~(((UInt32)0x1F) << 5)) | (((byte)value & (UInt32)0x1F) << 5); } }
		public bool             InvertMotorDir                               // ---------#---------
		{ get { return (Flags & 0x400) != 0; }
		  set { Flags = value ? (Flags | 0x400) : (Flags & ~(UInt32)0x400); } }
		public bool             InvertPosSystem                              // ----------#--------
		{ get { return (Flags & 0x800) != 0; }
		  set { Flags = value ? (Flags | 0x800) : (Flags & ~(UInt32)0x800); } }
		/// <summary>
		/// Bits 12-14, three bits, so only values 0-7 survive the mask.
		/// </summary>
		public SmpRampModeType  PosRampType                                  // -------###--------
		{ get { return (SmpRampModeType)((Flags >> 12) & (UInt32)0x07); }
		  set { Flags = (Flags & ~(((UInt32)0x07) << 12)) | (((byte)value & (UInt32)0x07) << 12); } }
		public bool             StartFromEeprom                              // -----------#------
		{ get { return (Flags & 0x8000) != 0; }
		  set { Flags = value ? (Flags | 0x8000) : (Flags & ~(UInt32)0x8000); } }
		public bool             Endless                                      // ------------#-----
		{ get { return (Flags & 0x10000) != 0; }
		  set { Flags = value ? (Flags | 0x10000) : (Flags & ~(UInt32)0x10000); } }
		public bool             MoveZeroAfterReferencing                     // -------------#----
		{ get { return (Flags & 0x20000) != 0; }
		  set { Flags = value ? (Flags | 0x20000) : (Flags & ~(UInt32)0x20000); } }
		/// <summary>
		/// Bits 18-20.
		/// </summary>
		public SmpControllerType    ControlerStructure                       // --------------###--
		{ get { return (SmpControllerType)((Flags >> 18) & (UInt32)0x07); }
		  set { Flags = (Flags & ~(((UInt32)0x07) << 18)) | (((byte)value & (UInt32)0x07) << 18); } }
		/// <summary>
		/// Bits 21-23; the getter parses as (Flags &gt;&gt; 21) &amp; 7 because shift binds tighter
		/// than AND.
		/// </summary>
		public SmpDigitalInType     DigitalInUsage                           // -----------###-----
		{ get { return (SmpDigitalInType)((Flags >> 21 & 0x07)); }
		  set { Flags = (Flags & ~(((UInt32)0x07) << 21)) | (((byte)value & (UInt32)0x07) << 21); } }
		/// <summary>
		/// Bits 24-26.
		/// </summary>
		public SmpDigitalOutType    DigitalOutUsage                          // --------###--------
		{ get { return (SmpDigitalOutType)((Flags >> 24) & (UInt32)0x07); }
		  set { Flags = (Flags & ~(((UInt32)0x07) << 24)) | (((byte)value & (UInt32)0x07) << 24); } }
		/// <summary>
		/// Bits 27-29.
		/// </summary>
		public SmpAnalogOutType     AnalogOutUsage                           // -----###-----------
		{ get { return (SmpAnalogOutType)((Flags >> 27) & (UInt32)0x07); }
		  set { Flags = (Flags & ~(((UInt32)0x07) << 27)) | (((byte)value & (UInt32)0x07) << 27); } }
		/// <summary>
		/// Bits 30-31, the top two bits of the word; values above 3 are masked off.
		/// </summary>
		public SmpInternalInUsage   InternalInUsage                          // ##-----------------
		{ get { return (SmpInternalInUsage)((Flags >> 30) & (UInt32)0x03); }
		  set { Flags = (Flags & ~(((UInt32)0x03) << 30)) | (((byte)value & (UInt32)0x03) << 30); } }

		// Controller Parameters 
		public PtaConfigurationControllerSettings       Controller;
		// Reference Move Parameters
		public PtaConfigurationReferenceSettings        Reference;
		
		/// <summary>
		/// Field order and widths here fix the byte layout, because Pack = 1 removes all padding;
		/// reordering changes the binary format.
		/// </summary>
		public UInt16  EepromVersion;
		public byte    Id;
		public byte    Group;
		public UInt16  Rs232Baud;
		public UInt16  CanBaud;
		public Single  MinPos;
		public Single  MaxPos;
		public Single  TowError;
		public UInt16  OffsetPhaseA;
		public UInt16  OffsetPhaseB;
		public Single  MinTemp;
		public Single  MaxTemp;
	}

	/// <summary>Structure definition of reference parameter for PTA MINI Module software version 4 and above.</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PtaConfigurationReferenceSettings
	{
		public Single  Vel;
		public Single  Acc;
		public Single  Offset;
		public Single  Timeout;
		/// <summary>
		/// Low byte holds Type, high byte holds Current; together they share this one 16-bit word.
		/// </summary>
		private UInt16 Flags;                          // ..14..11...8...
		public SmpReferenceType Type                   // ##--------------
		{ get { return (SmpReferenceType)(Flags & 0xFF); }
		  // Only the low byte is replaced; an enum value above 255 is cut to its low byte by the
		  // byte cast.
		  set { Flags = (UInt16)((Flags & ~(UInt16)0xFF) | (byte)value); } }
		public byte             Current                // --######--------
		{ get { return (byte)(Flags >> 8); }
		  // Shifting a byte left by 8 keeps it within 16 bits, so the UInt16 cast loses nothing
		  // and the low byte is kept.
		  set { Flags = (UInt16)((Flags & 0xFF) | (value << 8)); } }
		public UInt16  DistFromIndex;
	}

	/// <summary>Structure definition of motor parameter for PTA MINI Module software version 4 and above.</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PtaConfigurationMotorSettings
	{
		/// <summary>
		/// In the binary layout Voltage sits between Dummy and Flags; the properties in between
		/// take no storage.
		/// </summary>
		public UInt16        Dummy;
		public SmpMotorType  Design                    // ##--------------
		{ get { return (SmpMotorType)(Flags & 0xFF); }
		  set { Flags = (UInt16)((Flags & ~(UInt16)0xFF) | (byte)value); } }
		public byte          I2t                       // --######--------
		{ get { return (byte)(Flags >> 8); }
		  // Example: I2t = 0x12 with Design = 3 gives Flags = 0x1203.
		  set { Flags = (UInt16)((Flags & 0xFF) | ((UInt16)value << 8)); } }
		public UInt16 Voltage;
		private UInt16 Flags;                          // ..14..11...8...
		public UInt16 PolePairs;
		public Single FerruleResistor;
		public Single Inductance;
		public Single MaxCur;
		public Single NomCur;
		public Single MaxVel;
		public Single MaxAcc;
		public Single MaxJerk;
		public UInt16 CommutationTable;
		public UInt16 Crc;
	}

	/// <summary>Structure definition of positiobn system parameter for PTA MINI Module software version 4 and above.</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PtaConfigurationPosSystemSettings
	{
		public Single        Offset;
		public Int16         AdcOffset;
		public UInt16        IndexRefSwitchDist;
		public UInt16        Dummy2;
		/// <summary>
		/// Type takes the low byte, Mount bits 8-10, ReferenceWithIndex bit 11, CommutationMode
		/// bits 12-14 and Dummy bit 15.
		/// </summary>
		private UInt16 Flags;                         // .21.18..15..12..9...6...
		public SmpPosType    Type                     // ##------------------
		{ get { return (SmpPosType)(Flags & 0xFF); }
		  set { Flags = (UInt16)((Flags & ~(UInt16)0xFF) | (byte)value); } }
		public SmpPosMount   Mount                    // --------#####-------
		{ get { return (SmpPosMount)((Flags >> 8) & (UInt32)0x07); }
		  // The arithmetic runs in 32 bits and is cast back to 16; the mask keeps Mount within
		  // bits 8-10.
		  set { Flags = (UInt16)((Flags & ~((UInt32)0x07 << 8)) | (((UInt32)value & (UInt32)0x07) << 8)); } }
		public bool    ReferenceWithIndex             // -----------#--------
		{ get { return (Flags & 0x800) != 0; }
		  set { Flags = (UInt16)(value ? Flags | 0x800 : Flags & ~0x800); } }
		public byte    CommutationMode                // ------------##-----
		{ get { return (byte)((Flags >> 12) & (UInt32)0x07); }
		  set { Flags = (UInt16)((Flags & ~((UInt32)0x07 << 12)) | (((UInt32)value & (UInt32)0x07) << 12)); } }
		public bool    Dummy                          // .21.18.------#.15..
		{ get { return (Flags & 0x8000) != 0; }
		  set { Flags = (UInt16)(value ? Flags | 0x8000 : Flags & ~0x8000); } }
		public UInt16 Param1;
		public UInt16 Param2;
		public Single RefOffset;
	}

	/// <summary>Structure definition of extended parameter for PTA MINI Module software version 4 and above.</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PtaConfigurationExtendedSettings
	{
		/// <summary>
		/// Despite the names, High reads the lower 16 bits and Low the upper 16 bits of this word.
		/// </summary>
		private UInt32 Flags;                       // .21.18..15..12..9...6...
		public UInt16 High                          // ################--
		{ get { return (UInt16)Flags; }
		  // Keeps the upper half and replaces the lower half; example: Flags 0xAAAA5555 with High
		  // = 0x1234 becomes 0xAAAA1234.
		  set { Flags = (Flags & 0xFFFF0000) | (UInt32)value; } }
		public UInt16 Low                           // ----------------##--
		{ get { return (UInt16)(Flags >> 16); }
		  // Keeps the lower half and replaces the upper half.
		  set { Flags = (Flags & 0x0000FFFF) | ((UInt32)value << 16); } }
		public Single TdPos;
		public Single KcPos;
		public Single KpFeedForward;
		public Single OvershootDeltaPos;
		public Single MaxMeasureCurrent;
		public PtaConfigurationMasterSlaveMotorSettings MasterSlaveMotor; 
		public Single KsFeedForward;
	}

	/// <summary>Structure defining a single configuration device setting for PTA MINI Module software version 4 and above.</summary>
	public struct PtaConfigurationSingleSetting
	{
		/// <summary>Constructs a single setting.</summary>
		/// <param name="parameter">Device setting parameter.</param>
		/// <param name="value">Device setting value.</param>
		/// <param name="unit">Device setting unit.</param>
		/// <param name="user">Device setting user.</param>
		/// <param name="group">Device setting group.</param>
		public PtaConfigurationSingleSetting(SmpLegacyParameter parameter, string value, string unit, SmpUserType user, SmpLegacyGroup group)
			: this()
		{
			Parameter = parameter;
			Value = value;
			Unit = unit;
			User = user;
			Group = group;
		}

		/// <summary>Parameter of single setting.</summary>
		public SmpLegacyParameter   Parameter;
		/// <summary>Value of single setting.</summary>
		public string               Value;
		/// <summary>Unit of single setting.</summary>
		public string               Unit;
		/// <summary>User of single setting.</summary>
		public SmpUserType          User;
		/// <summary>Group of single setting.</summary>
		public SmpLegacyGroup       Group;
	}
	#endregion

	/// <summary>Instance of a SMP module configuration.</summary>
	public class ModuleConfiguration
	{
		/// <summary>Maximum configuration file format version supported.</summary>
		public const ushort FORMAT_VERSION = 100;

		/// <summary>Specification of the configuration.</summary>
		public ConfigurationSpecification Specification
		{
			get;
			private set;
		}

		/// <summary>Unit system found in the configuration file or the lowest supported by the specification.</summary>
		public UnitSystem UnitSystem
		{
			get;
			private set;
		}

		private List<ModuleParameter> parameters = new List<ModuleParameter>();

		/// <summary>Constructs a module configuration containing the supplied parameter descriptors.</summary>
		/// <param name="specification">Configuration specification.</param>
		public ModuleConfiguration(ConfigurationSpecification specification)
		{
			// add configuration parameters and default if required parameters are missing
			Specification = specification;
			// Each descriptor is routed through AddParameter so the UnitSystem property gets set
			// when the specification contains that code.
			Array.ForEach(specification.Descriptors, (i) => { AddParameter(i); });
			// Fallback when the specification has no unit-system descriptor: a UInt8 unit system
			// is created but not added to the parameter list.
			if (UnitSystem == null)
				UnitSystem = new UnitSystem(new ParameterDescriptor(SmpAdiParamCode.UnitSystem, SmpDataType.DT_UINT8), this);
		}

		/// <summary>Adds the parameter according to its descriptor.</summary>
		/// <param name="descriptor">Descriptor of the parameter to add.</param>
		public void AddParameter(ParameterDescriptor descriptor)
		{
			// Assigning UnitSystem inside the Add call means the last unit-system descriptor wins
			// if the specification has duplicates.
			if (descriptor.Code == SmpAdiParamCode.UnitSystem)
				parameters.Add(UnitSystem = new UnitSystem(descriptor, this));
			else if (descriptor.Code == SmpAdiParamCode.Ratio0)
				parameters.Add(new GearRatio(descriptor, this));
			else if (descriptor.Code == SmpAdiParamCode.Ratio1)
				parameters.Add(new GearRatio(descriptor, this));
			else
				parameters.Add(new ModuleParameter(descriptor, this));
		}

		/// <summary>Tries to return the module parameter specified by the code.</summary>
		/// <param name="code">SMP code of the parameter to retrieve.</param>
		/// <param name="parameter">When this method returns contains the module parameter or <c>null</c> if the parameter could not be not found.</param>
		/// <returns><c>True</c> if the parameter could be found, <c>false</c> otherwise.</returns>
		public bool TryGetParameterByCode(SmpAdiParamCode code, out ModuleParameter parameter)
		{
			// Returns the first match only; on duplicate codes later entries are never found.
			return (parameter = parameters.Find((i) => { return i.Descriptor.Code == code; })) != null;
		}

		/// <summary>Returns the module parameter specified by the code.</summary>
		/// <param name="code">SMP code of the parameter to retrieve.</param>
		/// <returns>Retrieved module parameter or <c>null</c> if the parameter could not be not found.</returns>
		public ModuleParameter GetParameterByCode(SmpAdiParamCode code)
		{
			return parameters.Find((i) => { return i.Descriptor.Code == code; });
		}

		/// <summary>Returns all module parameters.</summary>
		/// <param name="writing">Sort the array according to the order parameter writing has to follow.</param>
		/// <returns>All module parameters.</returns>
		public ModuleParameter[] GetParameters(bool writing)
		{
			var result = parameters.ToArray();
			if (writing)
				Array.Sort(result, CompareByWritingOrder);
			return result;
		}

		/// <summary>Returns all module parameters.</summary>
		/// <returns>All module parameters.</returns>
		public ModuleParameter[] GetParameters()
		{
			return GetParameters(false);
		}

		/// <summary>Returns the module parameter matching the predicate.</summary>
		/// <param name="match">Predicate matching the parameters to search.</param>
		/// <returns>Matching module parameter.</returns>
		public ModuleParameter FindParameter(Predicate<ModuleParameter> match)
		{
			return parameters.Find(match);
		}

		/// <summary>Returns all module parameters matching the predicate.</summary>
		/// <param name="match">Predicate matching the parameters to search.</param>
		/// <param name="writing">Sort the array according to the order parameter writing has to follow.</param>
		/// <returns>Matching module parameters.</returns>
		public ModuleParameter[] FindParameters(Predicate<ModuleParameter> match, bool writing)
		{
			var result = parameters.FindAll(match).ToArray();
			if (writing)
				Array.Sort(result, CompareByWritingOrder);
			return result;
		}

		/// <summary>Returns all module parameters matching the predicate.</summary>
		/// <param name="match">Predicate matching the parameters to search.</param>
		/// <returns>Matching module parameters.</returns>
		public ModuleParameter[] FindParameters(Predicate<ModuleParameter> match)
		{
			return FindParameters(match, false);
		}

		/// <summary>Performs a provided function on all parameters.</summary>
		/// <param name="action">Function that performes an action on each parameter.</param>
		public void ForEachParameter(Action<ModuleParameter> action)
		{
			parameters.ForEach(action);
		}

		/// <summary>Parses configuration file content from a stream into a set of value-format-unit tuples and taken header, six settings and control checksum.</summary>
		/// <param name="stream">Stream to read from.</param>
		/// <param name="header">When this method returns contains header of the configuration file.</param>
		/// <param name="flash">When this method returns contains the six settings of the configuration file
		/// or <c>null</c> if the six settings are missing.</param>
		/// <param name="checksum">When this method returns contains the control checksum read from the <c>header</c>.</param>
		/// <returns>Array of tuples of code, value and unit, where code is a parsed out parameter code as a string in hex format,
		/// first element of returned set has to be device id.</returns>
		public static string[][] ReadData(Stream stream, out ModuleConfigurationFileHeader header, out Selvinex.Flash.SixSettings flash, out uint checksum)
		{
			// load onto a byte array
			var data = new byte[stream.Length];
			// Rewinds first so the whole stream is read whatever its current position is.
			stream.Position = 0;
			stream.Read(data, 0, data.Length);
			// The header struct is overlaid on the start of the buffer; its lines still pass
			// through the line split below, but they are dropped unless they begin with "0x".
			header = (ModuleConfigurationFileHeader)Bytes.ToStructure(data, typeof(ModuleConfigurationFileHeader));
			// attempt to read six settings
			flash = (data.Length >= 229) && (data[14] == 0xD6) ? new Selvinex.Flash.SixSettings(data, 15) : null;
			// separate strings
			var list = new List<string[]>();
			// Entries are split on CR LF; entries shorter than two bytes, such as the empty rest
			// after the last line break, are ignored.
			foreach (var entry in Bytes.Split(data, new byte[] { 0x0D, 0x0A }, false))
			{
				// check for '0x' - ignore items not starting with that: config only
				if ((entry.Length > 1) && (entry[0] == 0x30) && (entry[1] == 0x78))
				{
					// remove '0x' and split into parts
					var parts = Strings.FromNullTerminated(entry, 2, entry.Length - 2).Trim().Split(new string[] { "=", "#", "->" }, StringSplitOptions.None);
					for (var j = 0; j < parts.Length; j++)
						parts[j] = parts[j].Trim();
					// accept empty value: may occure on old configuration files with missing data
					ushort code;
					// Lines whose code is not valid hex, or that have no value part, are dropped
					// silently; an empty value is kept.
					if ((parts.Length >= 2) && UInt16.TryParse(parts[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
						// make sure that sorting value parameters are inserted prior to normal parameters
						if ((code == 0x7D75) || (code == 0x7D38) || (code == 0x7D39))
							list.Insert(0, parts);
						else
							list.Add(parts);
				}
			}
			// calculate checksum
			checksum = 0;
			// Sums every byte after the 12-byte header offset into a uint; SaveParameters sums the
			// body the same way, so the two totals can be compared.
			for (var i = 12; i < data.Length; i++)
				checksum += data[i];
			return list.ToArray();
		}

		/// <summary>Parses configuration file content from a file into a set of value-format-unit tuples and taken header, six settings and control checksum.</summary>
		/// <param name="file">Configuration file path.</param>
		/// <param name="header">When this method returns contains header of the configuration file.</param>
		/// <param name="flash">When this method returns contains the six settings of the configuration file.</param>
		/// <param name="checksum">When this method returns contains the control checksum read from the <c>header</c>.</param>
		/// <returns>Array of tuples of code, value and unit, where code is a parsed out parameter code as a string in hex format,
		/// first element of returned set has to be device id.</returns>
		public static string[][] ReadData(string file, out ModuleConfigurationFileHeader header, out Selvinex.Flash.SixSettings flash, out uint checksum)
		{
			using (var stream = File.OpenRead(file))
				return ReadData(stream, out header, out flash, out checksum);
		}

		/// <summary>Parses configuration file content from a stream into an array of module parameters for the supplied configuration specification
		/// and taken header, six settings and control checksum.</summary>
		/// <param name="specification">Configuration specification.</param>
		/// <param name="stream">Stream to read from.</param>
		/// <param name="header">When this method returns contains header of the configuration file.</param>
		/// <param name="flash">When this method returns contains the six settings of the configuration file.</param>
		/// <param name="checksum">When this method returns contains the control checksum read from the <c>header</c>.</param>
		/// <returns>Array of module parameters contained in configuration file.</returns>
		public static ModuleParameter[] LoadParameters(ConfigurationSpecification specification, Stream stream, out ModuleConfigurationFileHeader header, out Selvinex.Flash.SixSettings flash, out uint checksum)
		{
			var list = new List<ModuleParameter>();
			// parse and substitute with values
			var data = ModuleConfiguration.ReadData(stream, out header, out flash, out checksum);
			// create a set of parameters present in the specification
			var parameters = new ModuleConfiguration(specification);
			ModuleParameter parameter;
			foreach (var entry in data)
				// load information about parameter from specification and set raw data
				if (parameters.TryGetParameterByCode((SmpAdiParamCode)UInt16.Parse(entry[0], NumberStyles.HexNumber), out parameter)
					// exclude user data as have to be set manually by user
					&& (parameter.Descriptor.Code != SmpAdiParamCode.User))
				{
					// Values that the writer marked with "error: " or left empty keep their
					// default, but the parameter is still listed and tagged; any other value
					// that does not parse leaves the parameter out.
					if (!entry[1].Contains("error: "))
						try
						{
							// A "-1" for this code is stored as the all-ones 32-bit value instead
							// of being parsed as a number.
							if ((parameter.Descriptor.Code == SmpAdiParamCode.SerialOptionConnect) && entry[1].Contains("-1"))
								parameter.NumericValue = UInt32.MaxValue;
							else if ((parameter.Descriptor.Type == SmpDataType.DT_UINT64) || (parameter.Descriptor.Type == SmpDataType.DT_INT64))
								parameter.Data = BitConverter.GetBytes(UInt64.Parse(entry[1].Substring(2), NumberStyles.HexNumber));
							else if (parameter.IsNumeric && (parameter.Descriptor.Type != SmpDataType.DT_BOOL))
								parameter.NumericValue = Double.Parse(entry[1], CultureInfo.InvariantCulture);
							else
								parameter.TextValue = entry[1];
						}
						catch
						{
							if (entry[1].Length > 0)
								continue;
						}
					// The raw parsed parts are kept on Tag, also when an empty value did not
					// parse.
					parameter.Tag = entry;
					list.Add(parameter);
				}
			return list.ToArray();
		}

		/// <summary>Parses configuration file content from a stream into an array of module parameters for the supplied configuration specification.</summary>
		/// <param name="specification">Configuration specification.</param>
		/// <param name="stream">Stream to read from.</param>
		/// <returns>Array of module parameters contained in configuration file.</returns>
		public static ModuleParameter[] LoadParameters(ConfigurationSpecification specification, Stream stream)
		{
			ModuleConfigurationFileHeader header;
			Selvinex.Flash.SixSettings flash;
			uint checksum;
			return LoadParameters(specification, stream, out header, out flash, out checksum);
		}

		/// <summary>Parses configuration file content from a file into an array of module parameters for the supplied configuration specification
		/// and taken header, six settings and control checksum.</summary>
		/// <param name="specification">Configuration specification.</param>
		/// <param name="file">Configuration file path.</param>
		/// <param name="header">When this method returns contains header of the configuration file.</param>
		/// <param name="flash">When this method returns contains the six settings of the configuration file.</param>
		/// <param name="checksum">When this method returns contains the control checksum read from the <c>header</c>.</param>
		/// <returns>Array of module parameters contained in configuration file.</returns>
		public static ModuleParameter[] LoadParameters(ConfigurationSpecification specification, string file, out ModuleConfigurationFileHeader header, out Selvinex.Flash.SixSettings flash, out uint checksum)
		{
			using (var stream = File.OpenRead(file))
				return LoadParameters(specification, stream, out header, out flash, out checksum);
		}

		/// <summary>Parses configuration file content from a file into an array of module parameters for the supplied configuration specification.</summary>
		/// <param name="specification">Configuration specification.</param>
		/// <param name="file">Configuration file path.</param>
		/// <returns>Array of module parameters contained in configuration file.</returns>
		public static ModuleParameter[] LoadParameters(ConfigurationSpecification specification, string file)
		{
			ModuleConfigurationFileHeader header;
			Selvinex.Flash.SixSettings flash;
			uint checksum;
			return LoadParameters(specification, file, out header, out flash, out checksum);
		}

		/// <summary>Saves configuration file data to the specified file from tuples of module parameter and suppied header.</summary>
		/// <param name="file">Path to file to write contents into.</param>
		/// <param name="parameters">Module parameters to be saved to the file.</param>
		/// <param name="firmware">Firmware type of the module.</param>
		/// <param name="software">Software version of the module.</param>
		/// <param name="hardware">Hardware version of the module.</param>
		/// <param name="password">Password.</param>
		/// <param name="serial">Serial number of the module.</param>
		public static void SaveParameters(string file, ModuleParameter[] parameters, SmpSwType firmware, UInt16 software, UInt16 hardware, string password, UInt32 serial)
		{
			ModuleConfigurationFileHeader header;
			// Written as 0x0A0D so that little-endian byte order yields CR then LF.
			var eoln = (UInt16)0x0A0D;	// swapped for little endian
			var data = BitConverter.GetBytes(eoln);
			// The low byte is fixed at 2 and the firmware type sits in the high byte; example:
			// firmware 5 gives 0x0502.
			var ver = (UInt16)(2 | ((byte)firmware << 8));
			// password encrypted:
			if (!String.IsNullOrWhiteSpace(password))
			{
				// Hardware versions 110-119 and 130-139 are mapped down by 10 before key
				// derivation; example: 115 becomes 105.
				var hw = ((hardware.IsInRange(110, 119)) || (hardware.IsInRange(130, 139))) ? (UInt16)(hardware - 10) : hardware;
				// The key is built from version, format and hardware words, each followed by its
				// pair-swapped copy; the serial, or the version and format words when the serial
				// is zero, are then appended.
				var key = Bytes.Combine(
					BitConverter.GetBytes(ver),
					BitConverter.GetBytes((UInt16)ModuleConfiguration.FORMAT_VERSION),
					BitConverter.GetBytes(hw),
					Bytes.SwapPairs(BitConverter.GetBytes(ver)),
					Bytes.SwapPairs(BitConverter.GetBytes((UInt16)ModuleConfiguration.FORMAT_VERSION)),
					Bytes.SwapPairs(BitConverter.GetBytes(hw)));
				// add serial
				if (serial != 0)
					key = Bytes.Combine(key, BitConverter.GetBytes(serial));
				else
					key = Bytes.Combine(key, BitConverter.GetBytes(ver), BitConverter.GetBytes((UInt16)ModuleConfiguration.FORMAT_VERSION));
				// The password is copied null-terminated into a fixed 16-byte block before
				// encryption.
				var pass = new byte[16];
				Strings.ToNullTerminated(password, pass);
				data = Bytes.Combine(
						data,
						Encoding.ASCII.GetBytes(String.Format("0x{0} = ", ((UInt16)SmpAdiParamCode.User).ToString("X4"))),
						new Aes16(key).Encrypt(pass),
						BitConverter.GetBytes(eoln));
			}
			// add settings
			foreach (var parameter in parameters)
				if (parameter.Descriptor.Code != SmpAdiParamCode.User)
				{
					string value;
					// An invalid parameter is still written, with an empty value, which ReadData
					// accepts.
					if (!parameter.IsValid)
						value = String.Empty;
					else if (parameter.Descriptor.Type == SmpDataType.DT_BOOL)
					{
						var boolean = parameter.NumericValue != 0;
						// Lower-cased so that booleans are written as "true" or "false".
						value = boolean.ToString().ToLower();
					}
					else if ((parameter.Descriptor.Type == SmpDataType.DT_UINT64) || (parameter.Descriptor.Type == SmpDataType.DT_INT64))
						value = String.Format("0x{0:X16}", BitConverter.ToUInt64(parameter.Data, 0));
					else if (parameter.IsNumeric)
						value = parameter.NumericValue.ToString("0.######", CultureInfo.InvariantCulture);
					else if (parameter.Descriptor.Type == SmpDataType.DT_BINARY)
						value = BitConverter.ToString(parameter.Data);
					else
						value = parameter.TextValue;
					// The nickname after "#" becomes an extra part on reading and is not used as
					// the value.
					data = Bytes.Combine(
						data,
						Encoding.ASCII.GetBytes(String.Format("0x{0} = {1} # {2}", ((UInt16)parameter.Descriptor.Code).ToString("X4"), value, parameter.Descriptor.Nickname)),
						BitConverter.GetBytes(eoln));
				}
			// make new header
			header.FileType = ModuleConfigurationFileType.SetConfig;
			header.FirmwareType = firmware;
			header.FormatVersion = ModuleConfiguration.FORMAT_VERSION;
			header.SoftwareVersion = software;
			header.HardwareVersion = hardware;
			// calculate checksum
			header.Checksum = 0;
			// The checksum sums only the body bytes, not the header, so it must be computed after
			// all lines are appended.
			Array.ForEach(data, (i) => { header.Checksum += i; });
			// save parameters
			File.WriteAllBytes(file, Bytes.Combine(Common.Bytes.FromStructure(header), data));
		}

		/// <summary>Saves configuration file data to the specified file from tuples of module parameter and suppied header.</summary>
		/// <param name="file">Path to file to write contents into.</param>
		/// <param name="parameters">Module parameters to be saved to the file.</param>
		/// <param name="firmware">Firmware type of the module.</param>
		/// <param name="software">Software version of the module.</param>
		/// <param name="hardware">Hardware version of the module.</param>
		/// <param name="password">Password.</param>
		public static void SaveParameters(string file, ModuleParameter[] parameters, SmpSwType firmware, UInt16 software, UInt16 hardware, string password)
		{
			SaveParameters(file, parameters, firmware, software, hardware, password, 0);
		}

		/// <summary>Saves configuration file data to the specified file from tuples of module parameter and suppied header.</summary>
		/// <param name="file">Path to file to write contents into.</param>
		/// <param name="parameters">Module parameters to be saved to the file.</param>
		/// <param name="firmware">Firmware type of the module.</param>
		/// <param name="software">Software version of the module.</param>
		/// <param name="hardware">Hardware version of the module.</param>
		public static void SaveParameters(string file, ModuleParameter[] parameters, SmpSwType firmware, UInt16 software, UInt16 hardware)
		{
			SaveParameters(file, parameters, firmware, software, hardware, null, 0);
		}

		/// <summary>Saves configuration file data to the specified file from tuples of module parameter and suppied header.
		/// Requires specific module parameters - NullPoints, Allowed speed, Firmware, Software Version, Hardware Version.</summary>
		/// <param name="file">Path to file to write contents into.</param>
		/// <param name="parameters">Module parameters to be saved to the file.</param>
		public static void SaveParameters(string file, ModuleParameter[] parameters)
		{
			var firmware = Array.Find(parameters, (i) => { return i.Descriptor.Code == SmpAdiParamCode.SwType; });
			var software = Array.Find(parameters, (i) => { return i.Descriptor.Code == SmpAdiParamCode.SwVersionOptionConnect; });
			var hardware = Array.Find(parameters, (i) => { return i.Descriptor.Code == SmpAdiParamCode.HwVersionOptionConnect; });
			// Throws when any of the three parameters is missing, because Find then returns null.
			SaveParameters(file, parameters, (SmpSwType)(byte)firmware.NumericValue, (UInt16)software.NumericValue, (UInt16)hardware.NumericValue);
		}

		/// <summary>Accepts the provided parameter values by copying the raw data for each parameter. If parameter is missing ignores value. Additionally checks that types match.</summary>
		/// <param name="parameters">Array of parameters to copy the raw data from.</param>
		/// <returns>Number of parameters successfully updated with the supplied parameters.</returns>
		public int AcceptParameterValues(ModuleParameter[] parameters)
		{
			// for each source
			var count = 0;
			foreach (var source in parameters)
			{
				// find matching parameter
				ModuleParameter destination;
				// A match needs both the same code and the same data type; mismatched types are
				// skipped and not counted.
				if (TryGetParameterByCode(source.Descriptor.Code, out destination) && (destination.Descriptor.Type == source.Descriptor.Type))
				{
					// and copy value
					destination.Data = source.Data != null ? (byte[])source.Data.Clone() : null;
					++count;
				}
			}
			return count;
		}

		/// <summary>Accepts the provided parameter values by copying the raw data for each parameter. If parameter is missing ignores value.</summary>
		/// <param name="stream">Stream to read configuration data from.</param>
		/// <returns>Number of parameters successfully updated with the supplied parameters.</returns>
		public int AcceptParameterValues(Stream stream)
		{
			return AcceptParameterValues(LoadParameters(Specification, stream));
		}

		/// <summary>Accepts the provided parameter values by copying the raw data for each parameter. If parameter is missing ignores value.</summary>
		/// <param name="file">Configuration file path to load values from.</param>
		/// <param name="header">When this method returns contains header of the configuration file.</param>
		/// <param name="flash">When this method returns contains the six settings of the configuration file.</param>
		/// <param name="checksum">When this method returns contains the control checksum read from the <c>header</c>.</param>
		/// <returns>Number of parameters successfully updated with the supplied parameters.</returns>
		public int AcceptParameterValues(string file, out ModuleConfigurationFileHeader header, out Selvinex.Flash.SixSettings flash, out uint checksum)
		{
			return AcceptParameterValues(LoadParameters(Specification, file, out header, out flash, out checksum));
		}

		/// <summary>Accepts the provided parameter values by copying the raw data for each parameter. If parameter is missing ignores value.</summary>
		/// <param name="file">Configuration file path to load values from.</param>
		/// <returns>Number of parameters successfully updated with the supplied parameters.</returns>
		public int AcceptParameterValues(string file)
		{
			return AcceptParameterValues(LoadParameters(Specification, file));
		}

		/// <summary>Returns how two parameters compare according to the specification ordering.</summary>
		/// <param name="parameter1">First parameter to be compared.</param>
		/// <param name="parameter2">Second parameter to be compared.</param>
		/// <returns>-1 if the first parameter is earlier in the specification order, 1 if the last, 0 on tie.</returns>
		public int CompareByWritingOrder(ModuleParameter parameter1, ModuleParameter parameter2)
		{
			var s1 = Array.FindIndex(Specification.WritingOrderStart, (i) => { return i == parameter1.Descriptor.Code; });
			var s2 = Array.FindIndex(Specification.WritingOrderStart, (i) => { return i == parameter2.Descriptor.Code; });
			var e1 = Array.FindIndex(Specification.WritingOrderEnd, (i) => { return i == parameter1.Descriptor.Code; });
			var e2 = Array.FindIndex(Specification.WritingOrderEnd, (i) => { return i == parameter2.Descriptor.Code; });
			// writing order descriptors are found in both (this is done if there is a pattern in the order of writing)
			if ((s1 >= 0) && (s2 >= 0))
				return s1.CompareTo(s2);
			if ((e1 >= 0) && (e2 >= 0))
				return e1.CompareTo(e2);
			// one is early in the order, the other isn't (if there is no pattern in the order of writing)
			if ((s1 >= 0) || (e2 >= 0))
				return -1;
			if ((s2 >= 0) || (e1 >= 0))
				return 1;
			// none is in the list: compares the SMP codes
			return parameter1.Descriptor.Code.CompareTo(parameter2.Descriptor.Code);
		}
	}
}
