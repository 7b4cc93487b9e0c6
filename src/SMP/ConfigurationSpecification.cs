/*
 * Reads a device parameter specification from XML into the arrays the rest of the program uses.
 * Load parses the document once and builds the named enumeration values first, because irrelevance
 * conditions, assignment conditions and descriptors look up symbolic comparator and option names
 * in them. Irrelevance conditions come next, so each descriptor can take the ones whose subject is
 * its own code. Every table is found under a root named "meta" by its "name" attribute, and each
 * row keeps its fields in single-letter attributes. A row that fails to parse is dropped without
 * notice, while the small Parse helpers map case-insensitive keywords to enums and throw
 * FormatException on anything unknown.
 */
using Selvinex.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Selvinex.SMP
{
    /// <summary>
    /// Describes device parameters read from an XML specification
    /// </summary>
    public class ConfigurationSpecification
    {
        /// <summary>
        /// Column attribute names "a" through "w", used to read row fields by letter. Each table
        /// gives the letters its own meaning, so one constant reads the group in an enumeration
        /// row, the code in a descriptor row and the start column of the writing order table.
        /// FIRST_COLUMN_ATTRIBUTE holds the same letter as ATTRIBUTE_A.
        /// </summary>
        private static readonly string ATTRIBUTE_A = 'a'.ToString();
        private static readonly string ATTRIBUTE_B = 'b'.ToString();
        private static readonly string ATTRIBUTE_C = 'c'.ToString();
        private static readonly string ATTRIBUTE_D = 'd'.ToString();
        private static readonly string ATTRIBUTE_E = 'e'.ToString();
        private static readonly string ATTRIBUTE_F = 'f'.ToString();
        private static readonly string ATTRIBUTE_G = 'g'.ToString();
        private static readonly string ATTRIBUTE_H = 'h'.ToString();
        private static readonly string ATTRIBUTE_I = 'i'.ToString();
        private static readonly string ATTRIBUTE_J = 'j'.ToString();
        private static readonly string ATTRIBUTE_K = 'k'.ToString();
        private static readonly string ATTRIBUTE_L = 'l'.ToString();
        private static readonly string ATTRIBUTE_M = 'm'.ToString();
        private static readonly string ATTRIBUTE_N = 'n'.ToString();
        private static readonly string ATTRIBUTE_O = 'o'.ToString();
        private static readonly string ATTRIBUTE_P = 'p'.ToString();
        private static readonly string ATTRIBUTE_Q = 'q'.ToString();
        private static readonly string ATTRIBUTE_R = 'r'.ToString();
        private static readonly string ATTRIBUTE_S = 's'.ToString();
        private static readonly string ATTRIBUTE_T = 't'.ToString();
        private static readonly string ATTRIBUTE_U = 'u'.ToString();
        private static readonly string ATTRIBUTE_V = 'v'.ToString();
        private static readonly string ATTRIBUTE_W = 'w'.ToString();

        /// <summary>
        /// Gets the root node name
        /// </summary>
        public const string ROOT_NODE_NAME = "meta";
        /// <summary>
        /// Gets the table node name
        /// </summary>
        public const string TABLE_NODE_NAME = "table";
        /// <summary>
        /// Gets the table name attribute
        /// </summary>
        public const string TABLE_NAME_ATTRIBUTE = "name";
        /// <summary>
        /// Gets the row node name
        /// </summary>
        public const string ROW_NODE_NAME = "row";
        /// <summary>
        /// Gets the first column attribute
        /// </summary>
        public const char FIRST_COLUMN_ATTRIBUTE = 'a';

        /// <summary>
        /// Gets the external node name
        /// </summary>
        public const string TABLE_PARAMETER_DESCRIPTOR_EXTERNAL = "Param Extern";
        /// <summary>
        /// Gets the internal node name
        /// </summary>
        public const string TABLE_PARAMETER_DESCRIPTOR_INTERNAL = "Param Intern";
        /// <summary>
        /// Gets the value enumerations external node name
        /// </summary>
        public const string TABLE_VALUE_ENUMERATIONS_EXTERNAL = "Enum Extern";
        /// <summary>
        /// Gets the value enumerations internal node name
        /// </summary>
        public const string TABLE_VALUE_ENUMERATIONS_INTERNAL = "Enum Intern";
        /// <summary>
        /// Gets the writing order node name
        /// </summary>
        public const string TABLE_WRITING_ORDER = "Writing Order";
        /// <summary>
        /// Gets the assignment conditions node name
        /// </summary>
        public const string TABLE_ASSIGNMENT_CONDITIONS = "Assign";
        /// <summary>
        /// Gets the irrelavance conditions node name
        /// </summary>
        public const string TABLE_IRRELEVANCE_CONDITIONS = "Irrelevance";

        /// <summary>
        /// DLog
        /// </summary>
        internal DebugLogger logger;

        /// <summary>
        /// Gets an array of parameter descriptors
        /// </summary>
        public ParameterDescriptor[] Descriptors { get; private set; }
        /// <summary>
        /// Gets an array of assignment conditions
        /// </summary>
        public NumericalCondition[] Assignments { get; private set; }
        /// <summary>
        /// Gets an array of parameters to write before any other (order specified)
        /// </summary>
        public SmpAdiParamCode[] WritingOrderStart { get; private set; }
        /// <summary>
        /// Gets an array of parameters to write after all others (order specified)
        /// </summary>
        public SmpAdiParamCode[] WritingOrderEnd { get; private set; }

        /// <summary>
        /// Constructs a new configuration specification by reading an XML data source
        /// </summary>
        /// <param name="stream">The XML data source</param>
        public ConfigurationSpecification(Stream stream)
        {
            // Load runs inside the constructor, so an unreadable stream or malformed XML throws
            // from here and no instance is produced. A well-formed document with bad rows still
            // constructs, but those rows are missing.
            logger = new DebugLogger(this);
            Load(stream);
        }

        /// <summary>
        /// Constructs a new configuration specification by reading a file source
        /// </summary>
        /// <param name="file">The absolute file path</param>
        public ConfigurationSpecification(string file)
        {
            // Works like the stream constructor, except that the path overload opens the file
            // itself.
            logger = new DebugLogger(this);
            Load(file);
        }

        /// <summary>
        /// Load XML data source
        /// </summary>
        /// <param name="stream">The XML data source</param>
        private void Load(Stream stream)
        {
            XmlDocument dataSource = new XmlDocument();
            dataSource.Load(stream);

            // Enumerations are parsed first because every later step that accepts a symbolic value
            // looks it up in this array. An empty array only means those lookups find no match.
            NamedValue<double>[] enumerations = ParseEnumerations(dataSource.DocumentElement);
            // ParseIrrelevancies must run before ParseDescriptors, because each descriptor
            // receives the irrelevance conditions whose Subject equals its code. The conditions
            // are not stored on this object in any other way.
            Descriptors = ParseDescriptors(dataSource.DocumentElement, enumerations, ParseIrrelevancies(dataSource.DocumentElement, enumerations));
            Assignments = ParseAssignments(dataSource.DocumentElement, enumerations);
            // Both writing orders come from the same table: column a lists the parameters written
            // first and column b those written last, each in row order.
            WritingOrderStart = ParseWritingOrder(dataSource.DocumentElement, ATTRIBUTE_A);
            WritingOrderEnd = ParseWritingOrder(dataSource.DocumentElement, ATTRIBUTE_B);
        }

        /// <summary>
        /// Load file source
        /// </summary>
        /// <param name="file">The absolute file path</param>
        private void Load(string file)
        {
            // The using block disposes the file stream when parsing ends or throws.
            using (Stream stream = File.OpenRead(file))
            {
                Load(stream);
            }
        }

        /// <summary>
        /// Parses the enumeration node from the XML file source
        /// </summary>
        /// <param name="root">The section node</param>
        /// <returns>The parsed enumeration array</returns>
        private NamedValue<double>[] ParseEnumerations(XmlNode root)
        {
            List<NamedValue<double>> enumerations = new List<NamedValue<double>>();
            // A root element not named "meta" yields an empty array rather than an error. The
            // other table parsers follow the same rule.
            if (root.Name == ROOT_NODE_NAME)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    // Only tables named "Enum Extern" or "Enum Intern" are read, and the name must
                    // match exactly, case included. When several such tables exist, their rows are
                    // appended in document order.
                    if (node.Name == TABLE_NODE_NAME && node.Attributes[TABLE_NAME_ATTRIBUTE] is XmlAttribute nameAttribute && (nameAttribute.Value == TABLE_VALUE_ENUMERATIONS_EXTERNAL || nameAttribute.Value == TABLE_VALUE_ENUMERATIONS_INTERNAL))
                    {
                        // Group and running index are kept per table. A row without attribute a
                        // keeps the previous row's group, and the index counts up within a group
                        // until a new group name resets it to zero.
                        string groupIdentifier = string.Empty;
                        uint index = 0;
                        foreach (XmlNode rowNode in node.ChildNodes)
                        {
                            if (rowNode.Name == ROW_NODE_NAME)
                            {
                                try
                                {
                                    // The index resets only when the group name changes, so
                                    // consecutive rows that share a group keep counting. This
                                    // check runs before the "max_" check, so even a skipped row
                                    // can start a new group.
                                    if (rowNode.Attributes[ATTRIBUTE_A] is XmlAttribute groupIdentifierAttribute && groupIdentifier != groupIdentifierAttribute.Value)
                                    {
                                        groupIdentifier = groupIdentifierAttribute.Value;
                                        index = 0;
                                    }
                                    string value = rowNode.Attributes[ATTRIBUTE_B].Value;
                                    // Rows whose value begins with "max_", in any case, are
                                    // skipped before the index advances, so they use up no number.
                                    // For example, rows X, MAX_X, Y in one group get 0 and 1.
                                    if (value.StartsWith("max_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        continue;
                                    }
                                    // An explicit index in attribute c overrides the running
                                    // count, and later rows continue from it: rows X, Y with
                                    // c="0x10", Z get 0, 16, 17. Hex needs the 0x prefix; any
                                    // other text is parsed as decimal. A non-number throws into
                                    // the catch below, which drops the row without advancing the
                                    // index.
                                    if (rowNode.Attributes[ATTRIBUTE_C] is XmlAttribute indexAttribute)
                                    {
                                        index = indexAttribute.Value.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase) ? uint.Parse(indexAttribute.Value.Substring(2), NumberStyles.HexNumber) : uint.Parse(indexAttribute.Value);
                                    }
                                    // Text and meta are optional and become empty strings when
                                    // absent.
                                    string text = rowNode.Attributes[ATTRIBUTE_D] is XmlAttribute textAttribute ? textAttribute.Value : string.Empty;
                                    string meta = rowNode.Attributes[ATTRIBUTE_E] is XmlAttribute metaAttribute ? metaAttribute.Value : string.Empty;

                                    // The post-increment gives the next row in the group the
                                    // following index. The later parsers find these entries by
                                    // their Nickname and their Group.
                                    enumerations.Add(new NamedValue<double>(index++, value, text, meta, groupIdentifier));
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }

            return enumerations.ToArray();
        }

        /// <summary>
        /// Parses the irrelevancy conditions node from the XML file source
        /// </summary>
        /// <param name="root">The section node</param>
        /// <param name="enumerations">The related enumerations</param>
        /// <returns>The parsed irrelevancies</returns>
        private ConfigurationSpecificationCondition[] ParseIrrelevancies(XmlNode root, NamedValue<double>[] enumerations)
        {
            List<ConfigurationSpecificationCondition> irrelevancies = new List<ConfigurationSpecificationCondition>();
            if (root.Name == ROOT_NODE_NAME)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    // Tables named "Irrelevance" hold one condition per row. A row missing a, b or
                    // c, or with an unknown comparison keyword, throws and is dropped by the empty
                    // catch.
                    if (node.Name == TABLE_NODE_NAME && node.Attributes[TABLE_NAME_ATTRIBUTE] is XmlAttribute nameAttribute && nameAttribute.Value == TABLE_IRRELEVANCE_CONDITIONS)
                    {
                        foreach (XmlNode subnode in node.ChildNodes)
                        {
                            if (subnode.Name == ROW_NODE_NAME)
                            {
                                try
                                {
                                    // Parameter codes are read as hexadecimal after dropping the
                                    // first two characters, which are expected to be a 0x prefix:
                                    // "0x00A1" gives 0xA1 (161). Attribute a is the subject, which
                                    // later ties the condition to a descriptor, and b is passed as
                                    // the condition's object. A value above 0xFFFF overflows
                                    // ushort.Parse and drops the row.
                                    SmpAdiParamCode subject = (SmpAdiParamCode)ushort.Parse(subnode.Attributes[ATTRIBUTE_A].Value.Substring(2), NumberStyles.HexNumber);
                                    SmpAdiParamCode @object = (SmpAdiParamCode)ushort.Parse(subnode.Attributes[ATTRIBUTE_B].Value.Substring(2), NumberStyles.HexNumber);
                                    NumericalConditionComparisonType comparison = ParseComparison(subnode.Attributes[ATTRIBUTE_C].Value);
                                    List<double> comparators = new List<double>();
                                    // Every attribute after the first three, counted by position
                                    // in the row, becomes a comparator, so the row must put a, b
                                    // and c first. For example, a, b, c followed by d="2" and
                                    // e="4" yields the comparators [2, 4].
                                    for (int i = 3; i < subnode.Attributes.Count; i++)
                                    {
                                        // Numbers are read in the invariant culture, with a
                                        // point as decimal separator. Any text that does not parse
                                        // as a number is treated as an enumeration name.
                                        if (double.TryParse(subnode.Attributes[i].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double comparator))
                                        {
                                            comparators.Add(comparator);
                                        }
                                        else
                                        {
                                            // Non-numeric comparators are matched against
                                            // enumeration nicknames, ignoring case and surrounding
                                            // spaces, and the first match's Value is used. For
                                            // example, " Mode_A " matches an entry nicknamed
                                            // "mode_a".
                                            comparators.Add(Array.Find(enumerations, j => j.Nickname.Trim().Equals(subnode.Attributes[i].Value.Trim(), StringComparison.InvariantCultureIgnoreCase)).Value);
                                        }
                                    }

                                    irrelevancies.Add(new ConfigurationSpecificationCondition(subject, @object, comparison, comparators.ToArray()));
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }

            return irrelevancies.ToArray();
        }

        /// <summary>
        /// Parses the assignment conditions node from the XML file source
        /// </summary>
        /// <param name="root">The section node</param>
        /// <param name="enumerations">The related enumerations</param>
        /// <returns>The parsed assignments</returns>
        private NumericalCondition[] ParseAssignments(XmlNode root, NamedValue<double>[] enumerations)
        {
            List<NumericalCondition> assignments = new List<NumericalCondition>();
            if (root.Name == ROOT_NODE_NAME)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    // Assignment rows differ from irrelevance rows only in having no object
                    // parameter. Attribute a is the subject, b is the comparison, and every later
                    // attribute is a comparator, either numeric or an enumeration name.
                    if (node.Name == TABLE_NODE_NAME && node.Attributes[TABLE_NAME_ATTRIBUTE] is XmlAttribute nameAttribute && nameAttribute.Value == TABLE_ASSIGNMENT_CONDITIONS)
                    {
                        foreach (XmlNode subnode in node.ChildNodes)
                        {
                            if (subnode.Name == ROW_NODE_NAME)
                            {
                                try
                                {
                                    SmpAdiParamCode subject = (SmpAdiParamCode)ushort.Parse(subnode.Attributes[ATTRIBUTE_A].Value.Substring(2), NumberStyles.HexNumber);
                                    NumericalConditionComparisonType comparison = ParseComparison(subnode.Attributes[ATTRIBUTE_B].Value);
                                    List<double> comparators = new List<double>();
                                    // Comparators start at position 2 here, one earlier than in
                                    // ParseIrrelevancies, because there is no object column. A row
                                    // a, b, c="5" gives the single comparator 5.
                                    for (int i = 2; i < subnode.Attributes.Count; i++)
                                    {
                                        if (double.TryParse(subnode.Attributes[i].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double comparator))
                                        {
                                            comparators.Add(comparator);
                                        }
                                        else
                                        {
                                            comparators.Add(Array.Find(enumerations, j => j.Nickname.Trim().Equals(subnode.Attributes[i].Value.Trim(), StringComparison.InvariantCultureIgnoreCase)).Value);
                                        }
                                    }

                                    // Unlike irrelevance conditions, assignments are kept as plain
                                    // NumericalCondition objects and exposed through Assignments
                                    // rather than attached to descriptors.
                                    assignments.Add(new NumericalCondition(subject, comparison, comparators.ToArray()));
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }

            return assignments.ToArray();
        }

        /// <summary>
        /// Parses the parameter descriptor nodes from the XML file source
        /// </summary>
        /// <param name="root">The section node</param>
        /// <param name="enumerations">The related enumerations</param>
        /// <param name="irrelevancies">The related irrelevancies</param>
        /// <returns>The parsed parameter descriptors</returns>
        private ParameterDescriptor[] ParseDescriptors(XmlNode root, NamedValue<double>[] enumerations, ConfigurationSpecificationCondition[] irrelevancies)
        {
            List<ParameterDescriptor> descriptors = new List<ParameterDescriptor>();
            if (root.Name == ROOT_NODE_NAME)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    // Both "Param Extern" and "Param Intern" tables feed the same list, with
                    // tables taken in document order. The table name survives only as the external
                    // flag on each descriptor.
                    if (node.Name == TABLE_NODE_NAME && node.Attributes[TABLE_NAME_ATTRIBUTE] is XmlAttribute nameAttribute && (nameAttribute.Value == TABLE_PARAMETER_DESCRIPTOR_EXTERNAL || nameAttribute.Value == TABLE_PARAMETER_DESCRIPTOR_INTERNAL))
                    {
                        bool external = nameAttribute.Value == TABLE_PARAMETER_DESCRIPTOR_EXTERNAL;
                        foreach (XmlNode subnode in node.ChildNodes)
                        {
                            if (subnode.Name == ROW_NODE_NAME)
                            {
                                try
                                {
                                    // The code in attribute a is hexadecimal after a two-character
                                    // prefix, as in the condition tables. It is parsed before the
                                    // nickname check, so a row with a bad code is dropped even
                                    // when it has no nickname.
                                    SmpAdiParamCode code = (SmpAdiParamCode)ushort.Parse(subnode.Attributes[ATTRIBUTE_A].Value.Substring(2), NumberStyles.HexNumber);
                                    // A row without a nickname in attribute b is skipped rather
                                    // than failing. A row missing a required attribute (e, f, g,
                                    // l, m, n, o, p, s, t or u) reads Value from null, throws, and
                                    // is dropped through the catch.
                                    if (!(subnode.Attributes[ATTRIBUTE_B] is XmlAttribute nicknameAttribute))
                                    {
                                        continue;
                                    }
                                    string nickname = nicknameAttribute.Value;
                                    string text = subnode.Attributes[ATTRIBUTE_C] is XmlAttribute textAttribute ? textAttribute.Value : string.Empty;
                                    string meta = subnode.Attributes[ATTRIBUTE_D] is XmlAttribute metaAttribute ? metaAttribute.Value : string.Empty;
                                    // The data type is parsed before the limits because ParseLimit
                                    // needs it, both to read a number and to decide whether a
                                    // named bound is the type's own range.
                                    SmpDataType type = ParseType(subnode.Attributes[ATTRIBUTE_E].Value);
                                    SmpUserType userRead = ParseUser(subnode.Attributes[ATTRIBUTE_F].Value);
                                    SmpUserType userWrite = ParseUser(subnode.Attributes[ATTRIBUTE_G].Value);
                                    // A missing minimum or maximum leaves the full double range.
                                    // ParseLimit returns the same when a bound names the
                                    // parameter's own type, for example "min_int16" on an int16
                                    // parameter.
                                    double limitMinimum = subnode.Attributes[ATTRIBUTE_H] is XmlAttribute limitMinimumAttribute ? ParseLimit(limitMinimumAttribute.Value, type, double.MinValue) : double.MinValue;
                                    double limitMaximum = subnode.Attributes[ATTRIBUTE_I] is XmlAttribute limitMaximumAttribute ? ParseLimit(limitMaximumAttribute.Value, type, double.MaxValue) : double.MaxValue;
                                    // Display format and blacklist are optional and default to
                                    // Default and None. Runtime, group and both units are
                                    // required.
                                    SmpParamDisplayFormat displayFormat = subnode.Attributes[ATTRIBUTE_K] is XmlAttribute displayFormatAttribute ? ParseFormat(displayFormatAttribute.Value) : SmpParamDisplayFormat.Default;
                                    SmpParamRuntimeType runtimeDownload = ParseRuntime(subnode.Attributes[ATTRIBUTE_L].Value);
                                    SmpParamGroup group = ParseGroup(subnode.Attributes[ATTRIBUTE_M].Value);
                                    SmpParamUnitFormat unitIntern = ParseUnit(subnode.Attributes[ATTRIBUTE_N].Value);
                                    SmpParamUnitFormat unitExtern = ParseUnit(subnode.Attributes[ATTRIBUTE_O].Value);
                                    // The persistence, hide-read, hide-write and hardware password
                                    // flags are required yes/no attributes; any other text throws
                                    // in ParseBoolean and drops the row.
                                    bool persistence = ParseBoolean(subnode.Attributes[ATTRIBUTE_P].Value);
                                    SmpParamBlacklist blacklist = subnode.Attributes[ATTRIBUTE_Q] is XmlAttribute blacklistAttribute ? ParseBlacklist(blacklistAttribute.Value) : SmpParamBlacklist.None;
                                    // Option lists are the enumerations whose Group equals
                                    // attribute r exactly, case included, kept in their parsed
                                    // order. A missing attribute, or a name that matches no group,
                                    // gives an empty array.
                                    NamedValue<double>[] enumerated = subnode.Attributes[ATTRIBUTE_R] is XmlAttribute enumeratedAttribute ? Array.FindAll(enumerations, i => i.Group == enumeratedAttribute.Value) : new NamedValue<double>[0];
                                    bool hideRead = ParseBoolean(subnode.Attributes[ATTRIBUTE_S].Value);
                                    bool hideWrite = ParseBoolean(subnode.Attributes[ATTRIBUTE_T].Value);
                                    bool hardwarePassword = ParseBoolean(subnode.Attributes[ATTRIBUTE_U].Value);
                                    string unitSuffix = subnode.Attributes[ATTRIBUTE_V] is XmlAttribute unitSuffixAttribute ? unitSuffixAttribute.Value : string.Empty;
                                    // The conversion ADI is nullable: it is null when attribute w
                                    // is absent and a decimal ushort otherwise. A value that is
                                    // present but not numeric throws and drops the whole row.
                                    ushort? conversionAdi = subnode.Attributes[ATTRIBUTE_W] is XmlAttribute conversionAdiAttribute ? ParseAdi(conversionAdiAttribute.Value) : (ushort?)null;
                                    // Irrelevance conditions are matched to the descriptor by
                                    // subject code. The ConfigurationSpecificationCondition array
                                    // is held as NumericalCondition[] through array covariance, so
                                    // at run time it stays typed as the derived class.
                                    NumericalCondition[] irrelevants = Array.FindAll(irrelevancies, i => i.Subject == code);

                                    // Rows with the same code each produce a descriptor, in row
                                    // order; nothing here merges them.
                                    descriptors.Add(new ParameterDescriptor(code, nickname, text, meta, type, userRead, userWrite, group, limitMinimum, limitMaximum, displayFormat, runtimeDownload, unitIntern, unitExtern, persistence, blacklist, hideRead, hideWrite, hardwarePassword, unitSuffix, conversionAdi, external, enumerated, irrelevants));
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }

            return descriptors.ToArray();
        }

        /// <summary>
        /// Parses the writing order nodes from the XML file source
        /// </summary>
        /// <param name="root">The section node</param>
        /// <param name="column">The column attribute</param>
        /// <returns>The parsed writing order</returns>
        private SmpAdiParamCode[] ParseWritingOrder(XmlNode root, string column)
        {
            List<SmpAdiParamCode> writingOrder = new List<SmpAdiParamCode>();
            if (root.Name == ROOT_NODE_NAME)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    // Only "Writing Order" tables are read. A row lacking the requested column is
                    // skipped, so the start and end lists can differ in length, and each keeps the
                    // order of the rows that fill its column.
                    if (node.Name == TABLE_NODE_NAME && node.Attributes[TABLE_NAME_ATTRIBUTE] is XmlAttribute nameAttribute && nameAttribute.Value == TABLE_WRITING_ORDER)
                    {
                        foreach (XmlNode rowNode in node.ChildNodes)
                        {
                            if (rowNode.Name == ROW_NODE_NAME && rowNode.Attributes[column] != null)
                            {
                                try
                                {
                                    // Codes are hexadecimal after a two-character prefix, like
                                    // descriptor codes. An entry that does not parse is dropped
                                    // without affecting its neighbours.
                                    writingOrder.Add((SmpAdiParamCode)ushort.Parse(rowNode.Attributes[column].Value.Substring(2), NumberStyles.HexNumber));
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }

            return writingOrder.ToArray();
        }

        /// <summary>
        /// Parses an SmpDataType
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>An SmpDataType</returns>
        private SmpDataType ParseType(string value)
        {
            // Type keywords are matched case-insensitively. "char_array" maps to DT_STRING. An
            // unknown keyword throws FormatException, which drops the row in ParseDescriptors.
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

                default:
                    // The exception message is built by Strings.WordSequence from this method's
                    // name and the rejected text.
                    throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
            }
        }

        /// <summary>
        /// Parses an SmpUserType
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>An SmpUserType</returns>
        private SmpUserType ParseUser(string value)
        {
            // Access level keywords map one-to-one to SmpUserType, and "disabled" gives USER_NONE.
            // A descriptor's read and write levels both go through here, and both are required.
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

                default:
                    throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
            }
        }

        /// <summary>
        /// Parses a numeric parameter limit
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <param name="type">The related SMP data type</param>
        /// <param name="fallback">The fallback value</param>
        /// <returns>A numeric value</returns>
        private double ParseLimit(string value, SmpDataType type, double fallback)
        {
            // Named bounds resolve in two ways. If the bound names the parameter's own type, the
            // result is the unbounded double extreme; otherwise it is the named type's actual
            // extreme. So "max_uint8" gives double.MaxValue on a uint8 parameter but 255 on an
            // int16 parameter.
            switch (value.ToLowerInvariant())
            {
                case "min_int8":
                    return type == SmpDataType.DT_INT8 ? double.MinValue : sbyte.MinValue;

                case "max_int8":
                    return type == SmpDataType.DT_INT8 ? double.MaxValue : sbyte.MaxValue;

                case "min_uint8":
                    return type == SmpDataType.DT_UINT8 ? double.MinValue : byte.MinValue;

                case "max_uint8":
                    return type == SmpDataType.DT_UINT8 ? double.MaxValue : byte.MaxValue;

                case "min_int16":
                    return type == SmpDataType.DT_INT16 ? double.MinValue : short.MinValue;

                case "max_int16":
                    return type == SmpDataType.DT_INT16 ? double.MaxValue : short.MaxValue;

                case "min_uint16":
                    return type == SmpDataType.DT_UINT16 ? double.MinValue : ushort.MinValue;

                case "max_uint16":
                    return type == SmpDataType.DT_UINT16 ? double.MaxValue : ushort.MaxValue;

                case "min_int32":
                    return type == SmpDataType.DT_INT32 ? double.MinValue : int.MinValue;

                case "max_int32":
                    return type == SmpDataType.DT_INT32 ? double.MaxValue : int.MaxValue;

                case "min_uint32":
                    return type == SmpDataType.DT_UINT32 ? double.MinValue : uint.MinValue;

                case "max_uint32":
                    return type == SmpDataType.DT_UINT32 ? double.MaxValue : uint.MaxValue;

                case "min_int64":
                    return type == SmpDataType.DT_INT64 ? double.MinValue : long.MinValue;

                case "max_int64":
                    return type == SmpDataType.DT_INT64 ? double.MaxValue : long.MaxValue;

                case "min_uint64":
                    return type == SmpDataType.DT_UINT64 ? double.MinValue : ulong.MinValue;

                case "max_uint64":
                    return type == SmpDataType.DT_UINT64 ? double.MaxValue : ulong.MaxValue;

                case "min_float":
                    // Float bounds count as the parameter's own range for both DT_FLOAT and
                    // DT_VAR32 parameters.
                    return type == SmpDataType.DT_FLOAT || type == SmpDataType.DT_VAR32 ? double.MinValue : float.MinValue;

                case "max_float":
                    return type == SmpDataType.DT_FLOAT || type == SmpDataType.DT_VAR32 ? double.MaxValue : float.MaxValue;

                // min_double and max_double are unbounded for every type.
                case "min_double":
                    return double.MinValue;

                case "max_double":
                    return double.MaxValue;

                default:
                    // Numeric text is parsed with the parameter's own type, so an out-of-range
                    // value fails. For example, "300" on a uint8 parameter overflows byte.Parse,
                    // and the fallback is returned.
                    try
                    {
                        // Types with no case here, such as DT_BOOL, DT_ENUM, DT_STRING and
                        // DT_BINARY, leave the switch and return the fallback, so any numeric
                        // limit given for them is ignored.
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
                                // The float result is widened to double, so "0.1" becomes about
                                // 0.100000001490116 rather than exactly 0.1. DT_VAR32 limits are
                                // read the same way.
                                return float.Parse(value, CultureInfo.InvariantCulture);

                            case SmpDataType.DT_DOUBLE:
                                return double.Parse(value, CultureInfo.InvariantCulture);

                            case SmpDataType.DT_VAR32:
                                return float.Parse(value, CultureInfo.InvariantCulture);
                        }
                    }
                    catch
                    {
                    }

                    // The fallback is the caller's unbounded extreme: double.MinValue for a
                    // minimum, double.MaxValue for a maximum. A limit that does not parse
                    // therefore removes that bound instead of failing the row.
                    return fallback;
            }
        }

        /// <summary>
        /// Parses an SmpParamDisplayFormat
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>An SmpParamDisplayFormat</returns>
        private SmpParamDisplayFormat ParseFormat(string value)
        {
            // Reached only when attribute k is present. An unknown keyword still throws and drops
            // the descriptor row, even though the attribute itself is optional.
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

                default:
                    throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
            }
        }

        /// <summary>
        /// Parses an SmpParamRuntimeType
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>An SmpParamRuntimeType</returns>
        private SmpParamRuntimeType ParseRuntime(string value)
        {
            // Every descriptor row needs a runtime kind, and only the three keywords below are
            // accepted.
            switch (value.ToLowerInvariant())
            {
                case "cyclic":
                    return SmpParamRuntimeType.Cyclic;

                case "asynchronous":
                    return SmpParamRuntimeType.Asynchronous;

                case "permanent":
                    return SmpParamRuntimeType.Permanent;

                default:
                    throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
            }
        }

        /// <summary>
        /// Parses an SmpParamGroup
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>An SmpParamGroup</returns>
        private SmpParamGroup ParseGroup(string value)
        {
            // Group keywords do not always equal the enum names: "reference" gives Referencing,
            // "possystem" gives Positioning and "info" gives Information.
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

                default:
                    throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
            }
        }

        /// <summary>
        /// Parses an SmpParamUnitFormat
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>An SmpParamUnitFormat</returns>
        private SmpParamUnitFormat ParseUnit(string value)
        {
            // Units use full lower-case English names without spaces, for example
            // "millinewtonmetreperampere". This parser reads both the internal and the external
            // unit of a descriptor.
            switch (value.ToLowerInvariant())
            {
                #region Base Units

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

                #endregion

                #region Derived Units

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

                #endregion

                default:
                    throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
            }
        }

        /// <summary>
        /// Parses an SmpParamBlacklist
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>An SmpParamBlacklist</returns>
        private SmpParamBlacklist ParseBlacklist(string value)
        {
            // The blacklist text is scanned for substrings rather than split into tokens, so any
            // separator works and each keyword found adds its flag. "USB, web" gives UsbHost |
            // Web, and text containing none of the keywords gives None.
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
        /// Parses a boolean value
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>A boolean value</returns>
        private bool ParseBoolean(string value)
        {
            // Only "yes" and "no" are accepted, in any case.
            switch (value.ToLowerInvariant())
            {
                case "no":
                    return false;

                case "yes":
                    return true;

                default:
                    throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
            }
        }

        /// <summary>
        /// Parses an ADI number
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>The ADI number</returns>
        private ushort ParseAdi(string value)
        {
            // ADI numbers are decimal only, unlike parameter codes, and must fit in a ushort, so
            // "70000" or "0x10" throws FormatException.
            if (ushort.TryParse(value, out ushort adi))
            {
                return adi;
            }

            throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
        }

        /// <summary>
        /// Parses an irrelevance or assignment comparison
        /// </summary>
        /// <param name="value">The value to parse</param>
        /// <returns>A condition comparison type</returns>
        private NumericalConditionComparisonType ParseComparison(string value)
        {
            // Irrelevance and assignment rows share these comparison keywords. An unknown keyword
            // throws, and that condition row is dropped.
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

                default:
                    throw new FormatException(Strings.WordSequence(MethodBase.GetCurrentMethod().Name, value));
            }
        }
    }
}
