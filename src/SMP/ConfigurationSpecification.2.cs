using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Selvinex.Common;

namespace Selvinex.SMP
{
	/// <summary>
	/// Loads a parameter specification from a table-based XML file. Every parse step tolerates bad
	/// rows by skipping them, so a malformed file yields fewer entries rather than an exception.
	/// </summary>
	public class ConfigurationSpecification
	{
		// //////////////////////////////////////////////////////////////////////
		// constants
		// //////////////////////////////////////////////////////////////////////

		public const string ROOT_NODE_NAME = "meta";

		public const string TABLE_NODE_NAME = "table";
		public const string TABLE_NAME_ATTRIBUTE = "name";

		public const string ROW_NODE_NAME = "row";

		public const char FIRST_COLUMN_ATTRIBUTE = 'a';

		public const string TABLE_PARAMETER_DESCRIPTOR_EXTERNAL = "Param Extern";
		public const string TABLE_PARAMETER_DESCRIPTOR_INTERNAL = "Param Intern";
		public const string TABLE_VALUE_ENUMERATIONS_EXTERNAL = "Enum Extern";
		public const string TABLE_VALUE_ENUMERATIONS_INTERNAL = "Enum Intern";
		public const string TABLE_WRITING_ORDER = "Writing Order";
		public const string TABLE_ASSIGNMENT_CONDITIONS = "Assign";
		public const string TABLE_IRRELEVANCE_CONDITIONS = "Irrelevance";

		// //////////////////////////////////////////////////////////////////////
		// values
		// //////////////////////////////////////////////////////////////////////

		private static string ATTRIBUTE_A;
		private static string ATTRIBUTE_B;
		private static string ATTRIBUTE_C;
		private static string ATTRIBUTE_D;
		private static string ATTRIBUTE_E;
		private static string ATTRIBUTE_F;
		private static string ATTRIBUTE_G;
		private static string ATTRIBUTE_H;
		private static string ATTRIBUTE_I;
		private static string ATTRIBUTE_J;
		private static string ATTRIBUTE_K;
		private static string ATTRIBUTE_L;
		private static string ATTRIBUTE_M;
		private static string ATTRIBUTE_N;
		private static string ATTRIBUTE_O;
		private static string ATTRIBUTE_P;
		private static string ATTRIBUTE_Q;
		private static string ATTRIBUTE_R;
		private static string ATTRIBUTE_S;
		private static string ATTRIBUTE_T;
		private static string ATTRIBUTE_U;
		private static string ATTRIBUTE_V;
		private static string ATTRIBUTE_W;

		internal DebugLogger logger;

		// //////////////////////////////////////////////////////////////////////
		// properties
		// //////////////////////////////////////////////////////////////////////

		// variable count ... let's call it meta data
		public ParameterDescriptor[] Descriptors { get; private set; }
		public NumericalCondition[] Assignments { get; private set; }

		// variable count
		public SmpAdiParamCode[] WritingOrderStart { get; private set; }
		public SmpAdiParamCode[] WritingOrderEnd { get; private set; }

		// //////////////////////////////////////////////////////////////////////
		// constructors
		// //////////////////////////////////////////////////////////////////////

		public ConfigurationSpecification(Stream stream)
		{
			logger = new DebugLogger(this);
			Load(stream);
		}

		public ConfigurationSpecification(string file)
		{
			logger = new DebugLogger(this);
			Load(file);
		}

		// //////////////////////////////////////////////////////////////////////
		// private methods
		// //////////////////////////////////////////////////////////////////////

		private void Load(Stream stream)
		{
			XmlDocument document = new XmlDocument();
			// With no resolver, external entities and DTDs that the file references are not
			// fetched.
			document.XmlResolver = null;
			document.Load(stream);

			// Enumerations are parsed first because irrelevance conditions, assignments and
			// descriptor reference lists all resolve nicknames against this array.
			NamedValue<double>[] enumerations = ParseEnumerations(document.DocumentElement);

			// Irrelevance conditions must exist before descriptors are built, because each
			// descriptor collects the conditions whose subject matches its code.
			Descriptors = ParseDescriptors(document.DocumentElement, enumerations, ParseIrrelevancies(document.DocumentElement, enumerations));

			Assignments = ParseAssignments(document.DocumentElement, enumerations);

			// Both orders come from the same table. The first column gives the start sequence and
			// the second column gives the end sequence, and rows missing a column are left out of
			// that list only.
			WritingOrderStart = ParseWritingOrder(document.DocumentElement, ConfigurationSpecification.ATTRIBUTE_A);
			WritingOrderEnd = ParseWritingOrder(document.DocumentElement, ConfigurationSpecification.ATTRIBUTE_B);
		}

		private void Load(string file)
		{
			using (Stream stream = File.OpenRead(file))
			{
				Load(stream);
			}
		}

		/// <summary>
		/// Only tables named "Enum Extern" or "Enum Intern" are read. The result is a flat list
		/// across all groups, in file order, and each entry keeps its group name for later lookup.
		/// </summary>
		private NamedValue<double>[] ParseEnumerations(XmlNode root)
		{
			List<NamedValue<double>> values = new List<NamedValue<double>>();

			if (root.Name == ConfigurationSpecification.ROOT_NODE_NAME)
			{
				foreach(XmlNode node in root.ChildNodes)
				{
					if (node.Name == ConfigurationSpecification.TABLE_NODE_NAME)
					{
						XmlAttribute attribute;
						if ((attribute = node.Attributes[ConfigurationSpecification.TABLE_NAME_ATTRIBUTE]) != null)
						{
							if (attribute.Value == ConfigurationSpecification.TABLE_VALUE_ENUMERATIONS_EXTERNAL || attribute.Value == ConfigurationSpecification.TABLE_VALUE_ENUMERATIONS_INTERNAL)
							{
								string group = string.Empty;
								uint value = 0;

								foreach(XmlNode subnode in node.ChildNodes)
								{
									if (subnode.Name == ConfigurationSpecification.ROW_NODE_NAME)
									{
										try
										{
											XmlAttribute attr;
											// A new group in the first column restarts numbering
											// at zero. Rows with no group attribute stay in the
											// current group and keep counting.
											if ((attr = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_A]) != null && group != attr.Value)
											{
												group = attr.Value;
												value = 0;
											}

											// A row with no nickname column throws here and is
											// dropped by the catch below, without advancing the
											// counter.
											string nickname = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_B].Value;
											// Rows whose nickname starts with "max_" (in any case)
											// are skipped before the counter moves, so they take
											// no number and don't shift the following values.
											if (nickname.StartsWith("max_", StringComparison.InvariantCultureIgnoreCase))
											{
												continue;
											}

											if ((attr = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_C]) != null)
											{
												// A value of the form "0x..." is read as hex,
												// anything else as decimal. An explicit value also
												// resets the counter, so later rows without one
												// continue from it: for example an explicit 0x10
												// gives 16, and the next two unnumbered rows get 17
												// and 18.
												value = attr.Value.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase) ? uint.Parse(attr.Value.Substring(2), System.Globalization.NumberStyles.HexNumber) : uint.Parse(attr.Value);
											}

											string description = (attr = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_D]) != null ? attr.Value : string.Empty;
											string include = (attr = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_E]) != null ? attr.Value : string.Empty;

											// The counter is post-incremented, so a row without
											// its own value takes the previous value plus one.
											// Only rows that reach this line advance the counter;
											// skipped or failed rows leave it unchanged.
											values.Add(new NamedValue<double>((double)(value++), nickname, description, include, group));
										}
										catch (Exception)
										{
										}
									}
								}
							}
						}
					}
				}
			}

			return values.ToArray();
		}

		/// <summary>
		/// Columns hold two parameter codes written as "0x"-prefixed hex, then a comparison word,
		/// then the operand values in every attribute after the third. A row that fails to parse in
		/// any way is skipped as a whole.
		/// </summary>
		private ConfigurationSpecificationCondition[] ParseIrrelevancies(XmlNode root, NamedValue<double>[] enumerations)
		{
			List<ConfigurationSpecificationCondition> irrelevancies = new List<ConfigurationSpecificationCondition>();

			if (root.Name == ConfigurationSpecification.ROOT_NODE_NAME)
			{
				foreach(XmlNode node in root.ChildNodes)
				{
					if (node.Name == ConfigurationSpecification.TABLE_NODE_NAME)
					{
						XmlAttribute attribute;
						if ((attribute = node.Attributes[ConfigurationSpecification.TABLE_NAME_ATTRIBUTE]) != null)
						{
							if (attribute.Value == ConfigurationSpecification.TABLE_IRRELEVANCE_CONDITIONS)
							{
								foreach(XmlNode subnode in node.ChildNodes)
								{
									if (subnode.Name == ConfigurationSpecification.ROW_NODE_NAME)
									{
										try
										{
											// Substring(2) drops the first two characters without
											// checking them, so the code must always carry a
											// two-character prefix such as "0x".
											SmpAdiParamCode subject0 = (SmpAdiParamCode)(ushort.Parse(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_A].Value.Substring(2), System.Globalization.NumberStyles.HexNumber));

											SmpAdiParamCode subject1 = (SmpAdiParamCode)(ushort.Parse(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_B].Value.Substring(2), System.Globalization.NumberStyles.HexNumber));

											NumericalConditionComparisonType modeIrrelevance = ParseComparison(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_C].Value);

											List<double> values = new List<double>();
											// Operands are read by attribute position, not by
											// name, so they depend on the attributes' order in the
											// row.
											for (int i = 3; i < subnode.Attributes.Count; i++)
											{
												double value;
												if (double.TryParse(subnode.Attributes[i].Value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out value))
												{
													values.Add(value);
												}
												else
												{
													// A non-numeric operand is matched to an enumeration
													// nickname, trimmed and ignoring case. If nothing
													// matches, Array.Find returns null, the .Value
													// access throws, and the row is dropped.
													values.Add(Array.Find<NamedValue<double>>(enumerations, j => j.Nickname.Trim().Equals(subnode.Attributes[i].Value.Trim(), StringComparison.InvariantCultureIgnoreCase)).Value);
												}
											}

											irrelevancies.Add(new ConfigurationSpecificationCondition(subject0, subject1, modeIrrelevance, values.ToArray()));
										}
										catch (Exception)
										{
										}
									}
								}
							}
						}
					}
				}
			}

			return irrelevancies.ToArray();
		}

		/// <summary>
		/// The layout matches the irrelevance table but has one subject, so operands start at the
		/// third attribute.
		/// </summary>
		private NumericalCondition[] ParseAssignments(XmlNode root, NamedValue<double>[] enumerations)
		{
			List<NumericalCondition> assignments = new List<NumericalCondition>();

			if (root.Name == ConfigurationSpecification.ROOT_NODE_NAME)
			{
				foreach(XmlNode node in root.ChildNodes)
				{
					if (node.Name == ConfigurationSpecification.TABLE_NODE_NAME)
					{
						XmlAttribute attribute;
						if ((attribute = node.Attributes[ConfigurationSpecification.TABLE_NAME_ATTRIBUTE]) != null)
						{
							if (attribute.Value == ConfigurationSpecification.TABLE_ASSIGNMENT_CONDITIONS)
							{
								foreach(XmlNode subnode in node.ChildNodes)
								{
									if (subnode.Name == ConfigurationSpecification.ROW_NODE_NAME)
									{
										try
										{
											SmpAdiParamCode subject = (SmpAdiParamCode)(ushort.Parse(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_A].Value.Substring(2), System.Globalization.NumberStyles.HexNumber));

											NumericalConditionComparisonType modeAssignment = ParseComparison(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_B].Value);

											List<double> values = new List<double>();

											for (int i = 2; i < subnode.Attributes.Count; i++)
											{
												double value;
												if (double.TryParse(subnode.Attributes[i].Value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out value))
												{
													values.Add(value);
												}
												else
												{
													values.Add(Array.Find<NamedValue<double>>(enumerations, j => j.Nickname.Trim().Equals(subnode.Attributes[i].Value.Trim(), StringComparison.InvariantCultureIgnoreCase)).Value);
												}
											}

											assignments.Add(new NumericalCondition(subject, modeAssignment, values.ToArray()));
										}
										catch (Exception)
										{
										}
									}
								}
							}
						}
					}
				}
			}

			return assignments.ToArray();
		}

		/// <summary>
		/// Both "Param Extern" and "Param Intern" tables are read into one list, and each
		/// descriptor records which table it came from. The code and type, both user levels,
		/// runtime, group, both units and the four yes/no columns are required; if any is missing
		/// or unknown the row is dropped. The other columns have defaults.
		/// </summary>
		private ParameterDescriptor[] ParseDescriptors(XmlNode root, NamedValue<double>[] enumerations, ConfigurationSpecificationCondition[] irrelevancies)
		{
			List<ParameterDescriptor> descriptors = new List<ParameterDescriptor>();

			if (root.Name == ConfigurationSpecification.ROOT_NODE_NAME)
			{
				foreach(XmlNode node in root.ChildNodes)
				{
					if (node.Name == ConfigurationSpecification.TABLE_NODE_NAME)
					{
						bool enumExternal = false;
						XmlAttribute attribute;
						if ((attribute = node.Attributes[ConfigurationSpecification.TABLE_NAME_ATTRIBUTE]) != null &&
							(attribute.Value == ConfigurationSpecification.TABLE_PARAMETER_DESCRIPTOR_EXTERNAL ||
								attribute.Value == ConfigurationSpecification.TABLE_PARAMETER_DESCRIPTOR_INTERNAL ))
						{
							enumExternal = attribute.Value == ConfigurationSpecification.TABLE_PARAMETER_DESCRIPTOR_EXTERNAL;

							foreach(XmlNode subnode in node.ChildNodes)
							{
								if (subnode.Name == ConfigurationSpecification.ROW_NODE_NAME)
								{
									try
									{
										SmpAdiParamCode code = (SmpAdiParamCode)(ushort.Parse(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_A].Value.Substring(2), System.Globalization.NumberStyles.HexNumber));

										// A row without a nickname is skipped quietly rather than
										// throwing.
										if ((attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_B]) != null)
										{
											string nickname = attribute.Value;
											string description = (attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_C]) != null ? attribute.Value : string.Empty;
											string include = (attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_D]) != null ? attribute.Value : string.Empty;

											SmpDataType type = ParseType(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_E].Value);

											SmpUserType userR = ParseUser(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_F].Value);
											SmpUserType userW = ParseUser(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_G].Value);

											// Missing limits default to the full double range.
											// Unparseable limits fall back to the same value
											// through ParseLimit.
											double min = (attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_H]) != null ? ParseLimit(attribute.Value, type, double.MinValue) : double.MinValue;
											double max = (attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_I]) != null ? ParseLimit(attribute.Value, type, double.MaxValue) : double.MaxValue;

											SmpParamDisplayFormat format = (attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_K]) != null ? ParseFormat(attribute.Value) : SmpParamDisplayFormat.Default;

											SmpParamRuntimeType runtime = ParseRuntime(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_L].Value);

											SmpParamGroup group = ParseGroup(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_M].Value);

											SmpParamUnitFormat unit = ParseUnit(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_N].Value);
											SmpParamUnitFormat referenceunit = ParseUnit(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_O].Value);

											bool persistent = ParseBoolean(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_P].Value);

											SmpParamBlacklist blacklist = (attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_Q]) != null ? ParseBlacklist(attribute.Value) : SmpParamBlacklist.None;

											// The reference column names an enumeration group, and
											// every value in that group becomes a selectable
											// value. If the column is absent, the list is empty,
											// not null.
											NamedValue<double>[] references = (attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_R]) == null ? new NamedValue<double>[0] : System.Array.FindAll<NamedValue<double>>(enumerations, j => j.Group == attribute.Value);

											bool retain = ParseBoolean(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_S].Value);
											bool timestamp = ParseBoolean(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_T].Value);
											bool system = ParseBoolean(subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_U].Value);

											string category = (attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_V]) != null ? attribute.Value : string.Empty;

											ushort? modbus = (attribute = subnode.Attributes[ConfigurationSpecification.ATTRIBUTE_W]) != null ? ParseAdi(attribute.Value) : (ushort?)null;

											// A parameter can have any number of conditions,
											// including none.
											ConfigurationSpecificationCondition[] relevancies = System.Array.FindAll<ConfigurationSpecificationCondition>(irrelevancies, i => i.Subject == code);

											descriptors.Add(new ParameterDescriptor(code, nickname, description, include, type, userR, userW, group, min, max, format, runtime, unit, referenceunit, persistent, blacklist, retain, timestamp, system, category, modbus, enumExternal, references, relevancies));
										}
									}
									catch (Exception)
									{
									}
								}
							}
						}
					}
				}
			}

			return descriptors.ToArray();
		}

		/// <summary>
		/// Returns the codes of one writing-order column in row order. Rows lacking the column are
		/// skipped, and so are bad codes.
		/// </summary>
		private SmpAdiParamCode[] ParseWritingOrder(XmlNode root, string column)
		{
			List<SmpAdiParamCode> codes = new List<SmpAdiParamCode>();

			if (root.Name == ConfigurationSpecification.ROOT_NODE_NAME)
			{
				foreach(XmlNode node in root.ChildNodes)
				{
					if (node.Name == ConfigurationSpecification.TABLE_NODE_NAME)
					{
						XmlAttribute attribute;
						if ((attribute = node.Attributes[ConfigurationSpecification.TABLE_NAME_ATTRIBUTE]) != null)
						{
							if (attribute.Value == ConfigurationSpecification.TABLE_WRITING_ORDER)
							{
								foreach(XmlNode subnode in node.ChildNodes)
								{
									if (subnode.Name == ConfigurationSpecification.ROW_NODE_NAME)
									{
										if (subnode.Attributes[column] != null)
										{
											try
											{
												codes.Add((SmpAdiParamCode)(ushort.Parse(subnode.Attributes[column].Value.Substring(2), System.Globalization.NumberStyles.HexNumber)));
											}
											catch (Exception)
											{
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return codes.ToArray();
		}

		private SmpDataType ParseType(string value)
		{
			switch (value.ToLowerInvariant())
			{
			case "bool":
				return SmpDataType.DT_BOOL;
			case "int8":
				return SmpDataType.DT_INT8;
			case "int16":
				return SmpDataType.DT_INT16;
			case "int32":
				return SmpDataType.DT_INT32;
			case "uint8":
				return SmpDataType.DT_UINT8;
			case "uint16":
				return SmpDataType.DT_UINT16;
			case "uint32":
				return SmpDataType.DT_UINT32;
			case "float":
				return SmpDataType.DT_FLOAT;
			case "enum":
				return SmpDataType.DT_ENUM;
			case "int64":
				return SmpDataType.DT_INT64;
			case "uint64":
				return SmpDataType.DT_UINT64;
			case "char_array":
				return SmpDataType.DT_STRING;
			case "binary":
				return SmpDataType.DT_BINARY;
			case "var32":
				return SmpDataType.DT_VAR32;
			}

			throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
		}

		private SmpUserType ParseUser(string value)
		{
			switch (value.ToLowerInvariant())
			{
			case "user":
				return SmpUserType.USER_DEFAULT;
			case "profi":
				return SmpUserType.USER_PROFI;
			case "advanced":
				return SmpUserType.USER_ADVANCED;
			case "root":
				return SmpUserType.USER_ROOT;
			case "selvinex":
				return SmpUserType.USER_SPECIAL;
			case "disabled":
				return SmpUserType.USER_NONE;
			}

			throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
		}

		/// <summary>
		/// Symbolic limits map to the bounds of the named type. When the name matches the
		/// parameter's own type, the result is widened to the double extreme, which means no limit.
		/// For example, "max_uint8" gives 255 on an int16 parameter but double.MaxValue on a uint8
		/// parameter.
		/// </summary>
		private double ParseLimit(string value, SmpDataType type, double fallback)
		{
			switch (value.ToLowerInvariant())
			{
			case "min_int8":
				return type == SmpDataType.DT_INT8 ? double.MinValue : Convert.ToDouble(sbyte.MinValue);
			case "max_int8":
				return type == SmpDataType.DT_INT8 ? double.MaxValue : Convert.ToDouble(sbyte.MaxValue);
			case "min_uint8":
				return type == SmpDataType.DT_UINT8 ? double.MinValue : Convert.ToDouble(byte.MinValue);
			case "max_uint8":
				return type == SmpDataType.DT_UINT8 ? double.MaxValue : Convert.ToDouble(byte.MaxValue);
			case "min_int16":
				return type == SmpDataType.DT_INT16 ? double.MinValue : Convert.ToDouble(short.MinValue);
			case "max_int16":
				return type == SmpDataType.DT_INT16 ? double.MaxValue : Convert.ToDouble(short.MaxValue);
			case "min_uint16":
				return type == SmpDataType.DT_UINT16 ? double.MinValue : Convert.ToDouble(ushort.MinValue);
			case "max_uint16":
				return type == SmpDataType.DT_UINT16 ? double.MaxValue : Convert.ToDouble(ushort.MaxValue);
			case "min_int32":
				return type == SmpDataType.DT_INT32 ? double.MinValue : Convert.ToDouble(int.MinValue);
			case "max_int32":
				return type == SmpDataType.DT_INT32 ? double.MaxValue : Convert.ToDouble(int.MaxValue);
			case "min_uint32":
				return type == SmpDataType.DT_UINT32 ? double.MinValue : Convert.ToDouble(uint.MinValue);
			case "max_uint32":
				return type == SmpDataType.DT_UINT32 ? double.MaxValue : Convert.ToDouble(uint.MaxValue);
			case "min_int64":
				return type == SmpDataType.DT_INT64 ? double.MinValue : Convert.ToDouble(long.MinValue);
			case "max_int64":
				return type == SmpDataType.DT_INT64 ? double.MaxValue : Convert.ToDouble(long.MaxValue);
			case "min_uint64":
				return type == SmpDataType.DT_UINT64 ? double.MinValue : Convert.ToDouble(ulong.MinValue);
			case "max_uint64":
				return type == SmpDataType.DT_UINT64 ? double.MaxValue : Convert.ToDouble(ulong.MaxValue);
			case "min_float":
				return (type == SmpDataType.DT_FLOAT || type == SmpDataType.DT_VAR32) ? double.MinValue : Convert.ToDouble(float.MinValue);
			case "max_float":
				return (type == SmpDataType.DT_FLOAT || type == SmpDataType.DT_VAR32) ? double.MaxValue : Convert.ToDouble(float.MaxValue);
			case "min_double":
				return Convert.ToDouble(double.MinValue);
			case "max_double":
				return Convert.ToDouble(double.MaxValue);
			}

			// Numeric text is parsed with the parameter's own type, so an out-of-range or
			// non-integer value for that type falls back. DT_ENUM, DT_BOOL and the other unlisted
			// types always fall back.
			try
			{
				switch (type)
				{
				case SmpDataType.DT_UINT8:
					return byte.Parse(value);
				case SmpDataType.DT_INT8:
					return sbyte.Parse(value);
				case SmpDataType.DT_UINT16:
					return ushort.Parse(value);
				case SmpDataType.DT_INT16:
					return short.Parse(value);
				case SmpDataType.DT_UINT32:
					return uint.Parse(value);
				case SmpDataType.DT_INT32:
					return int.Parse(value);
				case SmpDataType.DT_UINT64:
					return ulong.Parse(value);
				case SmpDataType.DT_INT64:
					return long.Parse(value);
				case SmpDataType.DT_FLOAT:
					return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				case SmpDataType.DT_DOUBLE:
					return double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				case SmpDataType.DT_VAR32:
					return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			catch
			{
			}

			return fallback;
		}

		private SmpParamDisplayFormat ParseFormat(string value)
		{
			switch (value.ToLowerInvariant())
			{
			case "default":
				return SmpParamDisplayFormat.Default;
			case "hexfull":
				return SmpParamDisplayFormat.HexFull;
			case "hexshort":
				return SmpParamDisplayFormat.HexShort;
			case "date":
				return SmpParamDisplayFormat.Date;
			case "time":
				return SmpParamDisplayFormat.Time;
			case "version":
				return SmpParamDisplayFormat.Version;
			case "decimals0":
				return SmpParamDisplayFormat.Decimals0;
			case "decimals1":
				return SmpParamDisplayFormat.Decimals1;
			case "ip":
				return SmpParamDisplayFormat.IP;
			case "mac":
				return SmpParamDisplayFormat.MAC;
			case "otpassembly":
				return SmpParamDisplayFormat.OtpAssembly;
			}

			throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
		}

		private SmpParamRuntimeType ParseRuntime(string value)
		{
			switch (value.ToLowerInvariant())
			{
			case "cyclic":
				return SmpParamRuntimeType.Cyclic;
			case "asynchronous":
				return SmpParamRuntimeType.Asynchronous;
			case "permanent":
				return SmpParamRuntimeType.Permanent;
			}

			throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
		}

		private SmpParamGroup ParseGroup(string value)
		{
			switch (value.ToLowerInvariant())
			{
			case "none":
				return SmpParamGroup.None;
			case "motor":
				return SmpParamGroup.Motor;
			case "voltage":
				return SmpParamGroup.Voltage;
			case "gear":
				return SmpParamGroup.Gear;
			case "brake":
				return SmpParamGroup.Brake;
			case "reference":
				return SmpParamGroup.Referencing;
			case "controller":
				return SmpParamGroup.Controller;
			case "possystem":
				return SmpParamGroup.Positioning;
			case "device":
				return SmpParamGroup.Device;
			case "communication":
				return SmpParamGroup.Communication;
			case "ethernet":
				return SmpParamGroup.Ethernet;
			case "common":
				return SmpParamGroup.Common;
			case "info":
				return SmpParamGroup.Information;
			case "otp":
				return SmpParamGroup.OTP;
			}

			throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
		}

		private SmpParamUnitFormat ParseUnit(string value)
		{
			switch (value.ToLowerInvariant())
			{
			case "none":
				return SmpParamUnitFormat.None;
			case "range":
				return SmpParamUnitFormat.Range;
			case "velocity":
				return SmpParamUnitFormat.Velocity;
			case "acceleration":
				return SmpParamUnitFormat.Acceleration;
			case "jerk":
				return SmpParamUnitFormat.Jerk;
			case "ampere":
				return SmpParamUnitFormat.Ampere;
			case "milliampere":
				return SmpParamUnitFormat.MilliAmpere;
			case "microampere":
				return SmpParamUnitFormat.MicroAmpere;
			case "second":
				return SmpParamUnitFormat.Second;
			case "millisecond":
				return SmpParamUnitFormat.MilliSecond;
			case "microsecond":
				return SmpParamUnitFormat.MicroSecond;
			case "celsius":
				return SmpParamUnitFormat.Celsius;
			case "percent":
				return SmpParamUnitFormat.Percent;
			case "volt":
				return SmpParamUnitFormat.Volt;
			case "millivolt":
				return SmpParamUnitFormat.MilliVolt;
			case "microvolt":
				return SmpParamUnitFormat.MicroVolt;
			case "ohm":
				return SmpParamUnitFormat.Ohm;
			case "milliohm":
				return SmpParamUnitFormat.MilliOhm;
			case "microohm":
				return SmpParamUnitFormat.MicroOhm;
			case "henry":
				return SmpParamUnitFormat.Henry;
			case "millihenry":
				return SmpParamUnitFormat.MilliHenry;
			case "microhenry":
				return SmpParamUnitFormat.MicroHenry;
			case "newtonmetreperampere":
				return SmpParamUnitFormat.NewtonMetrePerAmpere;
			case "millinewtonmetreperampere":
				return SmpParamUnitFormat.MilliNewtonMetrePerAmpere;
			case "micronewtonmetreperampere":
				return SmpParamUnitFormat.MicroNewtonMetrePerAmpere;
			case "hertz":
				return SmpParamUnitFormat.Hertz;
			case "kilohertz":
				return SmpParamUnitFormat.KiloHertz;
			case "megahertz":
				return SmpParamUnitFormat.MegaHertz;
			case "baud":
				return SmpParamUnitFormat.Baud;
			case "kilobaud":
				return SmpParamUnitFormat.KiloBaud;
			case "megabaud":
				return SmpParamUnitFormat.MegaBaud;
			case "bit":
				return SmpParamUnitFormat.Bit;
			case "kilobit":
				return SmpParamUnitFormat.KiloBit;
			case "megabit":
				return SmpParamUnitFormat.MegaBit;
			case "voltperampere":
				return SmpParamUnitFormat.VoltPerAmpere;
			case "millivoltperampere":
				return SmpParamUnitFormat.MilliVoltPerAmpere;
			case "microvoltperampere":
				return SmpParamUnitFormat.MicroVoltPerAmpere;
			case "newtonmetresecondperrad":
				return SmpParamUnitFormat.NewtonMetreSecondPerRad;
			case "millinewtonmetresecondperrad":
				return SmpParamUnitFormat.MilliNewtonMetreSecondPerRad;
			case "micronewtonmetresecondperrad":
				return SmpParamUnitFormat.MicroNewtonMetreSecondPerRad;
			}

			throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
		}

		/// <summary>
		/// Matching uses substrings, so one value can set several flags, for example "usb,web" sets
		/// two. Unrecognised text yields None.
		/// </summary>
		private SmpParamBlacklist ParseBlacklist(string value)
		{
			SmpParamBlacklist blacklist = SmpParamBlacklist.None;

			if (value.ToLowerInvariant().Contains("usb"))
			{
				blacklist |= SmpParamBlacklist.UsbHost;
			}

			if (value.ToLowerInvariant().Contains("appd"))
			{
				blacklist |= SmpParamBlacklist.Anybus;
			}

			if (value.ToLowerInvariant().Contains("pb"))
			{
				blacklist |= SmpParamBlacklist.Profibus;
			}

			if (value.ToLowerInvariant().Contains("web"))
			{
				blacklist |= SmpParamBlacklist.Web;
			}

			return blacklist;
		}

		/// <summary>
		/// Only "yes" and "no" are accepted, in any case; anything else throws and drops the row.
		/// </summary>
		private bool ParseBoolean(string value)
		{
			switch (value.ToLowerInvariant())
			{
			case "no":
				return false;
			case "yes":
				return true;
			}

			throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
		}

		/// <summary>
		/// Decimal only. A value outside 0 to 65535 throws, which drops the whole descriptor row.
		/// </summary>
		private ushort ParseAdi(string value)
		{
			ushort adi;
			if (ushort.TryParse(value, out adi))
			{
				return adi;
			}

			throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
		}

		private NumericalConditionComparisonType ParseComparison(string value)
		{
			switch (value.ToLowerInvariant())
			{
			case "equal":
				return NumericalConditionComparisonType.Equal;
			case "notequal":
				return NumericalConditionComparisonType.NotEqual;
			case "less":
				return NumericalConditionComparisonType.Less;
			case "lessorequal":
				return NumericalConditionComparisonType.LessOrEqual;
			case "greater":
				return NumericalConditionComparisonType.Greater;
			case "greaterorequal":
				return NumericalConditionComparisonType.GreaterOrEqual;
			}

			throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
		}

		/// <summary>
		/// Column attribute names are successive letters from 'a', so ATTRIBUTE_A is "a",
		/// ATTRIBUTE_B is "b", and so on up to ATTRIBUTE_W, which is "w".
		/// </summary>
		static ConfigurationSpecification()
		{
			ATTRIBUTE_A = ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE.ToString();
			ATTRIBUTE_B = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 1)).ToString();
			ATTRIBUTE_C = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 2)).ToString();
			ATTRIBUTE_D = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 3)).ToString();
			ATTRIBUTE_E = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 4)).ToString();
			ATTRIBUTE_F = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 5)).ToString();
			ATTRIBUTE_G = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 6)).ToString();
			ATTRIBUTE_H = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 7)).ToString();
			ATTRIBUTE_I = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 8)).ToString();
			ATTRIBUTE_J = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 9)).ToString();
			ATTRIBUTE_K = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 10)).ToString();
			ATTRIBUTE_L = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 11)).ToString();
			ATTRIBUTE_M = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 12)).ToString();
			ATTRIBUTE_N = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 13)).ToString();
			ATTRIBUTE_O = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 14)).ToString();
			ATTRIBUTE_P = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 15)).ToString();
			ATTRIBUTE_Q = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 16)).ToString();
			ATTRIBUTE_R = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 17)).ToString();
			ATTRIBUTE_S = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 18)).ToString();
			ATTRIBUTE_T = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 19)).ToString();
			ATTRIBUTE_U = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 20)).ToString();
			ATTRIBUTE_V = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 21)).ToString();
			ATTRIBUTE_W = ((char)(ConfigurationSpecification.FIRST_COLUMN_ATTRIBUTE + 22)).ToString();
		}
	}
}
