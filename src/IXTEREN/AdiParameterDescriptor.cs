/*
 * Builds AdiParameterDescriptor values from three kinds of device metadata. Each value holds a
 * parameter code, its names, read and write user levels, a group, flags and an array of element
 * layouts. CreateFromJson decodes a metadata record that gives per-element types and packed
 * minimum, maximum and default bytes. CreateFromCan decodes a fixed byte record. CreateFromXml
 * reads a catalogue in two passes: it first gathers the enum and val nodes, then joins them into
 * each par node for the requested gripper type. The binary paths take the group from
 * GetDefaultGroup, while the XML path reads it from the node and alone filters out parameters by
 * rights and flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;

namespace Selvinex.IXTEREN
{
  /// <summary>
  /// Mutable value type, so copies are independent; default(AdiParameterDescriptor) leaves the
  /// strings and Elements null until a constructor or factory below fills them.
  /// </summary>
  public struct AdiParameterDescriptor
  {
    /// <summary>
    /// Element and attribute names of the XML catalogue read by CreateFromXml; par nodes describe
    /// parameters and are matched against the META_ROOT_NODE document element.
    /// </summary>
    public const string META_ROOT_NODE = "meta";
    public const string META_PARAM_NODE = "par";
    public const string META_PARAM_ATTR_IDENTIFIER = "id";
    public const string META_PARAM_ATTR_SHORT_NAME = "name";
    public const string META_PARAM_ATTR_ENGLISH_NAME = "eng";
    public const string META_PARAM_ATTR_GERMAN_NAME = "ger";
    public const string META_PARAM_ATTR_READ_RIGHTS = "rd";
    public const string META_PARAM_ATTR_WRITE_RIGHTS = "wr";
    public const string META_PARAM_ATTR_DATA_TYPE = "dt";
    public const string META_PARAM_ATTR_ARRAY_SIZE = "arr";
    public const string META_PARAM_ATTR_VALUE_UNIT = "unit";
    public const string META_PARAM_ATTR_VALUE_FORMAT = "fmt";
    public const string META_PARAM_ATTR_GROUP = "grp";
    public const string META_PARAM_ATTR_ENUMERATION = "enum";
    public const string META_PARAM_ATTR_FLAGS = "flg";
    /// <summary>
    /// Names used by enum nodes; each becomes one NamedValue entry, and par nodes select entries by
    /// the text of their enum attribute.
    /// </summary>
    public const string META_ENUM_NODE = "enum";
    public const string META_ENUM_ATTR_IDENTIFIER = "id";
    public const string META_ENUM_ATTR_VALUE = "val";
    public const string META_ENUM_ATTR_KEY = "key";
    public const string META_ENUM_ATTR_ENGLISH_TEXT = "eng";
    public const string META_ENUM_ATTR_GERMAN_TEXT = "ger";
    /// <summary>
    /// Names used by val nodes, which carry per-product minimum, maximum, default and flags; id
    /// must name a IxterenGripperType member and par gives the parameter code as prefixed hex.
    /// </summary>
    public const string META_VALUE_NODE = "val";
    public const string META_VALUE_ATTR_IDENTIFIER = "id";
    public const string META_VALUE_ATTR_PARAMETER = "par";
    public const string META_VALUE_ATTR_MINIMUM = "min";
    public const string META_VALUE_ATTR_MAXIMUM = "max";
    public const string META_VALUE_ATTR_DEFAULT = "def";
    public const string META_VALUE_ATTR_FLAGS = "flg";

    public IxterenParameterCode Code;
    public string Nickname, English, German;
    public IxterenUserLevel Read, Write;
    public AdiParameterGroup Group;
    public AdiParameterFlags Flags;
    /// <summary>
    /// One entry per field of the parameter value; most parameters have a single element, while
    /// structured codes such as build_info get one element per field, in field order.
    /// </summary>
    public AdiParameterElement[] Elements;
    /// <summary>
    /// Formats the code as four upper-case hex digits, e.g. code 257 gives "0x0101".
    /// </summary>
    public string CodeAsHex => $"0x{((ushort)Code):X4}";
    /// <summary>
    /// Picks German or English text by Localizer.IsGerman and falls back to Nickname when the
    /// chosen text is null, empty or whitespace, e.g. a German user with German blank sees
    /// Nickname.
    /// </summary>
    public string Name => Localizer.IsGerman ? (string.IsNullOrWhiteSpace(German) ? Nickname : German) : (string.IsNullOrWhiteSpace(English) ? Nickname : English);

    /// <summary>
    /// Creates a descriptor with one element of the given type and count; names are filled only for
    /// codes defined in IxterenParameterCode, otherwise all three stay empty.
    /// </summary>
    public AdiParameterDescriptor(IxterenParameterCode code, JsonSocketDataType type, int quantity)
    {
      Code = code;
      Nickname = English = German = string.Empty;
      if (Enum.IsDefined(typeof(IxterenParameterCode), code)) // Convert known strings to localized strings
      {
        Nickname = code.ToString();
        English = Localizer.GetEnglishString(code);
        German = Localizer.GetGermanString(code);
      }
      // Rights start at NO_ACCESS and stay so unless the caller sets them, as CreateFromCan does
      // through its object initializer.
      Read = Write = IxterenUserLevel.NO_ACCESS;
      Group = GetDefaultGroup(code);
      Flags = AdiParameterFlags.NONE;
      Elements = new AdiParameterElement[] { new AdiParameterElement(type, quantity) };
    }

    /// <summary>
    /// Shortcut for a scalar parameter, one element of quantity 1.
    /// </summary>
    public AdiParameterDescriptor(IxterenParameterCode code, JsonSocketDataType type) : this(code, type, 1)
    {
    }

    /// <summary>
    /// Combines the hex code and the nickname, e.g. for use in lists and logs.
    /// </summary>
    public override string ToString()
    {
      return Strings.WordSequence(CodeAsHex, Nickname);
    }

    /// <summary>
    /// Decodes a metadata record: rights come from the first element descriptor, each element gets
    /// type, count and name, and scalar elements get limits read from the packed byte buffers. The
    /// intel flag selects the byte order of those buffers, and every element receives the same
    /// enumeration array.
    /// </summary>
    public static AdiParameterDescriptor CreateFromJson(JsonSocketAdiMetadata metadata, bool intel, params NamedValue<int>[] enumeration)
    {
      var item = new AdiParameterDescriptor();
      // InstanceNumber is cast straight to the code, so values outside the enum still produce a
      // descriptor, only without localized names.
      item.Code = (IxterenParameterCode)metadata.InstanceNumber;
      item.Nickname = metadata.InstanceName;
      // Localized texts are used only when the device's instance name equals the enum member name;
      // a renamed instance keeps its own name with blank translations, so Name shows the device
      // text.
      if (Enum.IsDefined(typeof(IxterenParameterCode), item.Code) && item.Code.ToString() == item.Nickname) // Convert known strings to localized strings
      {
        item.English = Localizer.GetEnglishString(item.Code);
        item.German = Localizer.GetGermanString(item.Code);
      }
      else
      {
        item.English = string.Empty;
        item.German = string.Empty;
      }
      // Only ElementDescriptors[0] is read for rights: bit 0 grants read and bit 1 grants write,
      // both at OPERATOR level, e.g. descriptor 3 gives read and write, descriptor 2 write only.
      item.Read = (metadata.ElementDescriptors[0] & 1) != 0 ? IxterenUserLevel.OPERATOR : IxterenUserLevel.NO_ACCESS; // Bit set allows read access
      item.Write = (metadata.ElementDescriptors[0] & 2) != 0 ? IxterenUserLevel.OPERATOR : IxterenUserLevel.NO_ACCESS; // Bit set allows write access
      item.Group = GetDefaultGroup(item.Code);
      item.Flags = AdiParameterFlags.NONE;
      // The element count comes from ElementDescriptors, while ElementTypes, ElementQuantities and
      // ElementNames are indexed by the same i, so they need at least as many entries.
      item.Elements = new AdiParameterElement[metadata.ElementDescriptors.Length];
      // Byte offset into MinimumValue, MaximumValue and DefaultValue; it moves past every element,
      // including arrays whose limits are not read.
      var index = 0;
      for (var i = 0; i < item.Elements.Length; i++)
      {
        // Without per-element quantities every element takes NumberOfElements as its count.
        AdiParameterElement element = new AdiParameterElement(metadata.ElementTypes[i], metadata.ElementQuantities == null ? metadata.NumberOfElements : metadata.ElementQuantities[i]); ;
        // Without per-element names each element is named after the parameter itself.
        element.Nickname = metadata.ElementNames == null ? item.Nickname : metadata.ElementNames[i];
        // Limits and default are decoded only for scalars; array elements leave them unset and
        // only advance the offset.
        if (element.Quantity == 1)
        {
          // Single signed byte at the offset. A minimum at sbyte.MinValue or a maximum at
          // sbyte.MaxValue is stored as null, meaning no limit, and a default of 0 as null,
          // meaning no default.
          if (element.Type == JsonSocketDataType.SINT8)
          {
            element.Minimum = metadata.MinimumValue == null || (sbyte)metadata.MinimumValue[index] <= sbyte.MinValue ? (double?)null : (sbyte)metadata.MinimumValue[index];
            element.Maximum = metadata.MaximumValue == null || (sbyte)metadata.MaximumValue[index] >= sbyte.MaxValue ? (double?)null : (sbyte)metadata.MaximumValue[index];
            element.Standard = metadata.DefaultValue == null || (sbyte)metadata.DefaultValue[index] == 0 ? (double?)null : (sbyte)metadata.DefaultValue[index];
          }
          else if (element.Type == JsonSocketDataType.UINT8 || element.Type == JsonSocketDataType.ENUM)
          {
            // The raw byte is used directly; e.g. minimum 0 and maximum 255 both become null,
            // while a maximum of 100 stays 100. ENUM elements share this one-byte decoding.
            element.Minimum = metadata.MinimumValue == null || metadata.MinimumValue[index] <= byte.MinValue ? (double?)null : metadata.MinimumValue[index];
            element.Maximum = metadata.MaximumValue == null || metadata.MaximumValue[index] >= byte.MaxValue ? (double?)null : metadata.MaximumValue[index];
            element.Standard = metadata.DefaultValue == null || metadata.DefaultValue[index] == 0 ? (double?)null : metadata.DefaultValue[index];
          }
          else if (element.Type == JsonSocketDataType.SINT16)
          {
            // Two bytes are taken at the offset and the intel flag is handed to Bytes.Extract
            // negated; e.g. a minimum equal to short.MinValue becomes null, while -500 stays -500.
            element.Minimum = metadata.MinimumValue == null || BitConverter.ToInt16(Bytes.Extract(metadata.MinimumValue, index, 2, !intel), 0) <= short.MinValue ? (double?)null : BitConverter.ToInt16(Bytes.Extract(metadata.MinimumValue, index, 2, !intel), 0);
            element.Maximum = metadata.MaximumValue == null || BitConverter.ToInt16(Bytes.Extract(metadata.MaximumValue, index, 2, !intel), 0) >= short.MaxValue ? (double?)null : BitConverter.ToInt16(Bytes.Extract(metadata.MaximumValue, index, 2, !intel), 0);
            element.Standard = metadata.DefaultValue == null || BitConverter.ToInt16(Bytes.Extract(metadata.DefaultValue, index, 2, !intel), 0) == 0 ? (double?)null : BitConverter.ToInt16(Bytes.Extract(metadata.DefaultValue, index, 2, !intel), 0);
          }
          else if (element.Type == JsonSocketDataType.UINT16)
          {
            // Same pattern for unsigned 16-bit, e.g. maximum 0xFFFF becomes null and 0x03E8
            // becomes 1000.
            element.Minimum = metadata.MinimumValue == null || BitConverter.ToUInt16(Bytes.Extract(metadata.MinimumValue, index, 2, !intel), 0) <= ushort.MinValue ? (double?)null : BitConverter.ToUInt16(Bytes.Extract(metadata.MinimumValue, index, 2, !intel), 0);
            element.Maximum = metadata.MaximumValue == null || BitConverter.ToUInt16(Bytes.Extract(metadata.MaximumValue, index, 2, !intel), 0) >= ushort.MaxValue ? (double?)null : BitConverter.ToUInt16(Bytes.Extract(metadata.MaximumValue, index, 2, !intel), 0);
            element.Standard = metadata.DefaultValue == null || BitConverter.ToUInt16(Bytes.Extract(metadata.DefaultValue, index, 2, !intel), 0) == 0 ? (double?)null : BitConverter.ToUInt16(Bytes.Extract(metadata.DefaultValue, index, 2, !intel), 0);
          }
          else if (element.Type == JsonSocketDataType.SINT32)
          {
            // Four-byte signed values; int.MinValue and int.MaxValue bounds mean no limit.
            element.Minimum = metadata.MinimumValue == null || BitConverter.ToInt32(Bytes.Extract(metadata.MinimumValue, index, 4, !intel), 0) <= int.MinValue ? (double?)null : BitConverter.ToInt32(Bytes.Extract(metadata.MinimumValue, index, 4, !intel), 0);
            element.Maximum = metadata.MaximumValue == null || BitConverter.ToInt32(Bytes.Extract(metadata.MaximumValue, index, 4, !intel), 0) >= int.MaxValue ? (double?)null : BitConverter.ToInt32(Bytes.Extract(metadata.MaximumValue, index, 4, !intel), 0);
            element.Standard = metadata.DefaultValue == null || BitConverter.ToInt32(Bytes.Extract(metadata.DefaultValue, index, 4, !intel), 0) == 0 ? (double?)null : BitConverter.ToInt32(Bytes.Extract(metadata.DefaultValue, index, 4, !intel), 0);
          }
          else if (element.Type == JsonSocketDataType.UINT32)
          {
            // Four-byte unsigned values; a minimum of 0 or a maximum of uint.MaxValue means no
            // limit.
            element.Minimum = metadata.MinimumValue == null || BitConverter.ToUInt32(Bytes.Extract(metadata.MinimumValue, index, 4, !intel), 0) <= uint.MinValue ? (double?)null : BitConverter.ToUInt32(Bytes.Extract(metadata.MinimumValue, index, 4, !intel), 0);
            element.Maximum = metadata.MaximumValue == null || BitConverter.ToUInt32(Bytes.Extract(metadata.MaximumValue, index, 4, !intel), 0) >= uint.MaxValue ? (double?)null : BitConverter.ToUInt32(Bytes.Extract(metadata.MaximumValue, index, 4, !intel), 0);
            element.Standard = metadata.DefaultValue == null || BitConverter.ToUInt32(Bytes.Extract(metadata.DefaultValue, index, 4, !intel), 0) == 0 ? (double?)null : BitConverter.ToUInt32(Bytes.Extract(metadata.DefaultValue, index, 4, !intel), 0);
          }
          else if (element.Type == JsonSocketDataType.SINT64)
          {
            // Eight-byte values are stored as double, so magnitudes above 2^53 are rounded;
            // long.MinValue and long.MaxValue mean no limit.
            element.Minimum = metadata.MinimumValue == null || BitConverter.ToInt64(Bytes.Extract(metadata.MinimumValue, index, 8, !intel), 0) <= long.MinValue ? (double?)null : BitConverter.ToInt64(Bytes.Extract(metadata.MinimumValue, index, 8, !intel), 0);
            element.Maximum = metadata.MaximumValue == null || BitConverter.ToInt64(Bytes.Extract(metadata.MaximumValue, index, 8, !intel), 0) >= long.MaxValue ? (double?)null : BitConverter.ToInt64(Bytes.Extract(metadata.MaximumValue, index, 8, !intel), 0);
            element.Standard = metadata.DefaultValue == null || BitConverter.ToInt64(Bytes.Extract(metadata.DefaultValue, index, 8, !intel), 0) == 0 ? (double?)null : BitConverter.ToInt64(Bytes.Extract(metadata.DefaultValue, index, 8, !intel), 0);
          }
          else if (element.Type == JsonSocketDataType.UINT64)
          {
            // Unsigned eight-byte values follow the same rule, with 0 and ulong.MaxValue as the
            // no-limit bounds.
            element.Minimum = metadata.MinimumValue == null || BitConverter.ToUInt64(Bytes.Extract(metadata.MinimumValue, index, 8, !intel), 0) <= ulong.MinValue ? (double?)null : BitConverter.ToUInt64(Bytes.Extract(metadata.MinimumValue, index, 8, !intel), 0);
            element.Maximum = metadata.MaximumValue == null || BitConverter.ToUInt64(Bytes.Extract(metadata.MaximumValue, index, 8, !intel), 0) >= ulong.MaxValue ? (double?)null : BitConverter.ToUInt64(Bytes.Extract(metadata.MaximumValue, index, 8, !intel), 0);
            element.Standard = metadata.DefaultValue == null || BitConverter.ToUInt64(Bytes.Extract(metadata.DefaultValue, index, 8, !intel), 0) == 0 ? (double?)null : BitConverter.ToUInt64(Bytes.Extract(metadata.DefaultValue, index, 8, !intel), 0);
          }
          else if (element.Type == JsonSocketDataType.FLOAT)
          {
            // Written as a negated comparison so that NaN, which compares false with everything,
            // also yields null, as do float.MinValue for the minimum and float.MaxValue for the
            // maximum.
            element.Minimum = metadata.MinimumValue == null || !(BitConverter.ToSingle(Bytes.Extract(metadata.MinimumValue, index, 4, !intel), 0) > float.MinValue) ? (double?)null : BitConverter.ToSingle(Bytes.Extract(metadata.MinimumValue, index, 4, !intel), 0);
            element.Maximum = metadata.MaximumValue == null || !(BitConverter.ToSingle(Bytes.Extract(metadata.MaximumValue, index, 4, !intel), 0) < float.MaxValue) ? (double?)null : BitConverter.ToSingle(Bytes.Extract(metadata.MaximumValue, index, 4, !intel), 0);
            // Both 0.0 and -0.0 compare equal to 0, so either yields no default.
            element.Standard = metadata.DefaultValue == null || BitConverter.ToSingle(Bytes.Extract(metadata.DefaultValue, index, 4, !intel), 0) == 0 ? (double?)null : BitConverter.ToSingle(Bytes.Extract(metadata.DefaultValue, index, 4, !intel), 0);
          }
        }
        // Binary metadata carries no display format, so every element uses the default one.
        element.Format = AdiParameterFormat.DEFAULT;
        // The same array instance is attached to every element, so changing its entries affects
        // all of them.
        element.Enumeration = enumeration;
        // Advances the offset by byte width times count, e.g. SingleSize 2 with Quantity 3 moves
        // it by 6 before the next element is read.
        index += element.SingleSize * element.Quantity;
        item.Elements[i] = element;
      }
      return item;
    }

    /// <summary>
    /// Fixed record layout: bytes 0 and 1 hold the code, byte 6 the data type and byte 7 the
    /// rights. The count sits at byte 2 for OCTET and at byte 4 otherwise; all of these are read
    /// with BitConverter in the platform's byte order.
    /// </summary>
    public static AdiParameterDescriptor CreateFromCan(byte[] metadata)
    {
      // The device type code is translated into the JSON data type by Ixteren.ConvertDataType before
      // it chooses where the count is read.
      var type = Ixteren.ConvertDataType((SmpDataType)metadata[6]);
      // Byte 7 splits into nibbles, high for read and low for write, e.g. 0x21 gives Read
      // (IxterenUserLevel)2 and Write (IxterenUserLevel)1.
      return new AdiParameterDescriptor((IxterenParameterCode)BitConverter.ToUInt16(metadata, 0), type, BitConverter.ToUInt16(metadata, type == JsonSocketDataType.OCTET ? 2 : 4)) // Size contains length of strings but not the terminating nul byte
      {
        Read = (IxterenUserLevel)(metadata[7] >> 4),
        Write = (IxterenUserLevel)(metadata[7] & 0x0F)
      };
    }

    /// <summary>
    /// Loads a catalogue from the stream and returns the usable parameters in document order for
    /// the given product. An error in any enum, val or par node aborts the whole load with an
    /// ErrorInfo carrying that node's XML.
    /// </summary>
    public static AdiParameterDescriptor[] CreateFromXml(Stream stream, IxterenGripperType product)
    {
      var result = new List<AdiParameterDescriptor>();
      var document = new XmlDocument();
      // Malformed XML throws here, unwrapped by ErrorInfo.
      document.Load(stream);
      // A document with any other root name yields an empty array rather than an error.
      if (document.DocumentElement.Name == META_ROOT_NODE)
      {
        // Entries from every enum node, whatever the product; par nodes later pick them by group.
        var enumDescriptor = new List<NamedValue<int>>();
        // Limits, default and extra flags from val nodes of the requested product only, keyed by
        // parameter code.
        var paramDescriptor = new List<(IxterenParameterCode Code, double? Minimum, double? Maximum, double? Default, AdiParameterFlags Flags)>();
        // First pass over all children, so par nodes may come before or after the enum and val
        // nodes they depend on.
        foreach (XmlNode node in document.DocumentElement.ChildNodes)
        {
          if (node.Name == META_ENUM_NODE)
          {
            try
            {
              // val, key and id are required, and a missing one raises an exception that is
              // wrapped below; the English and German texts are optional and may be null.
              enumDescriptor.Add(new NamedValue<int>(int.Parse(node.Attributes[META_ENUM_ATTR_VALUE].Value), node.Attributes[META_ENUM_ATTR_KEY].Value, node.Attributes[META_ENUM_ATTR_ENGLISH_TEXT]?.Value, node.Attributes[META_ENUM_ATTR_GERMAN_TEXT]?.Value, node.Attributes[META_ENUM_ATTR_IDENTIFIER].Value));
            }
            catch (Exception exc)
            {
              // Wraps any failure with the offending node's XML, so one bad entry stops the load.
              throw new ErrorInfo(node.OuterXml, exc);
            }
          }
          else if (node.Name == META_VALUE_NODE)
          {
            try
            {
              // Matches the id case-insensitively against gripper type names; val nodes for other
              // products are skipped, but an id that is no member name throws.
              if ((IxterenGripperType)Enum.Parse(typeof(IxterenGripperType), node.Attributes[META_VALUE_ATTR_IDENTIFIER].Value, true) == product)
              {
                // The parameter code is parsed as hex after its first two characters, and min, max
                // and def are parsed with Localizer.GERMAN_CULTURE, so their decimal separator
                // follows that culture. Absent attributes become null, and an absent flg attribute
                // becomes NONE.
                paramDescriptor.Add(((IxterenParameterCode)ushort.Parse(node.Attributes[META_VALUE_ATTR_PARAMETER].Value.Substring(2), System.Globalization.NumberStyles.HexNumber, Localizer.GERMAN_CULTURE), node.Attributes[META_VALUE_ATTR_MINIMUM] == null ? (double?)null : double.Parse(node.Attributes[META_VALUE_ATTR_MINIMUM].Value, Localizer.GERMAN_CULTURE), node.Attributes[META_VALUE_ATTR_MAXIMUM] == null ? (double?)null : double.Parse(node.Attributes[META_VALUE_ATTR_MAXIMUM].Value, Localizer.GERMAN_CULTURE), node.Attributes[META_VALUE_ATTR_DEFAULT] == null ? (double?)null : double.Parse(node.Attributes[META_VALUE_ATTR_DEFAULT].Value, Localizer.GERMAN_CULTURE), node.Attributes[META_VALUE_ATTR_FLAGS] == null ? AdiParameterFlags.NONE : (AdiParameterFlags)Enum.Parse(typeof(AdiParameterFlags), node.Attributes[META_VALUE_ATTR_FLAGS].Value, true)));
              }
            }
            catch (Exception exc)
            {
              throw new ErrorInfo(node.OuterXml, exc);
            }
          }
        }
        // Second pass: builds one descriptor per par node using the lists gathered above.
        foreach (XmlNode node in document.DocumentElement.ChildNodes)
        {
          if (node.Name == META_PARAM_NODE)
          {
            try
            {
              // Drops the two-character prefix before hex parsing, e.g. id "0x0102" gives code
              // 258.
              var code = (IxterenParameterCode)ushort.Parse(node.Attributes[META_PARAM_ATTR_IDENTIFIER].Value.Substring(2), System.Globalization.NumberStyles.HexNumber, Localizer.GERMAN_CULTURE);
              // The first val entry with this code wins; -1 means no product-specific limits or
              // flags.
              var index = paramDescriptor.FindIndex((i) => i.Code == code);
              // The dt attribute is required and must name a JsonSocketDataType member,
              // case-insensitively.
              var type = (JsonSocketDataType)Enum.Parse(typeof(JsonSocketDataType), node.Attributes[META_PARAM_ATTR_DATA_TYPE].Value, true);
              // arr gives the element count and defaults to 1 when absent.
              AdiParameterElement element = new AdiParameterElement(type, node.Attributes[META_PARAM_ATTR_ARRAY_SIZE] == null ? 1 : ushort.Parse(node.Attributes[META_PARAM_ATTR_ARRAY_SIZE].Value)); ;
              // The nickname is the raw id text, e.g. "0x0102", and the descriptor copies it
              // below.
              element.Nickname = node.Attributes[META_PARAM_ATTR_IDENTIFIER].Value;
              element.English = node.Attributes[META_PARAM_ATTR_ENGLISH_NAME]?.Value;
              element.German = node.Attributes[META_PARAM_ATTR_GERMAN_NAME]?.Value;
              // Limits and default exist only when a val node for this product matched.
              element.Minimum = index < 0 ? (double?)null : paramDescriptor[index].Minimum;
              element.Maximum = index < 0 ? (double?)null : paramDescriptor[index].Maximum;
              element.Standard = index < 0 ? (double?)null : paramDescriptor[index].Default;
              // fmt must name an AdiParameterFormat member; without it the default format is used.
              element.Format = node.Attributes[META_PARAM_ATTR_VALUE_FORMAT] == null ? AdiParameterFormat.DEFAULT : (AdiParameterFormat)Enum.Parse(typeof(AdiParameterFormat), node.Attributes[META_PARAM_ATTR_VALUE_FORMAT].Value, true);
              // Collects the enum entries whose Group equals the enum attribute's text; without
              // the attribute the element gets an empty array rather than null.
              element.Enumeration = node.Attributes[META_PARAM_ATTR_ENUMERATION] == null ? Array.Empty<NamedValue<int>>() : enumDescriptor.FindAll((i) => i.Group == node.Attributes[META_PARAM_ATTR_ENUMERATION].Value).ToArray();
              // Units are comma-separated, e.g. "mm, mm/s" gives "mm" and "mm/s" after trimming; a
              // missing attribute splits into one empty string.
              var unit = (node.Attributes[META_PARAM_ATTR_VALUE_UNIT] == null ? string.Empty : node.Attributes[META_PARAM_ATTR_VALUE_UNIT].Value).Split(',');
              // Fills no more slots than the element provides, so surplus units are dropped and
              // unfilled slots keep their values.
              for (var i = 0; i < Math.Min(element.Units.Length, unit.Length); i++)
              {
                element.Units[i] = unit[i].Trim();
              }
              var parameter = new AdiParameterDescriptor();
              parameter.Code = code;
              parameter.Nickname = element.Nickname;
              parameter.English = element.English;
              parameter.German = element.German;
              // rd and wr are required and parsed case-insensitively as IxterenUserLevel names.
              parameter.Read = (IxterenUserLevel)Enum.Parse(typeof(IxterenUserLevel), node.Attributes[META_PARAM_ATTR_READ_RIGHTS].Value, true);
              parameter.Write = (IxterenUserLevel)Enum.Parse(typeof(IxterenUserLevel), node.Attributes[META_PARAM_ATTR_WRITE_RIGHTS].Value, true);
              // The group comes only from the node; GetDefaultGroup is not consulted here, so a
              // par node without grp is Ungrouped.
              parameter.Group = node.Attributes[META_PARAM_ATTR_GROUP] == null ? AdiParameterGroup.Ungrouped : (AdiParameterGroup)Enum.Parse(typeof(AdiParameterGroup), node.Attributes[META_PARAM_ATTR_GROUP].Value, true);
              // Node flags and product flags from the matching val node are OR-ed, so either
              // source can hide the parameter in the filter below.
              parameter.Flags = (node.Attributes[META_PARAM_ATTR_FLAGS] == null ? AdiParameterFlags.NONE : (AdiParameterFlags)Enum.Parse(typeof(AdiParameterFlags), node.Attributes[META_PARAM_ATTR_FLAGS].Value, true)) |
                (index < 0 ? AdiParameterFlags.NONE : paramDescriptor[index].Flags);
              // Default layout is the single element built above; the codes below replace it.
              parameter.Elements = new AdiParameterElement[] { element };
              // The fixed layout replaces the element read from XML, so limits, units, format and
              // enumeration from the catalogue are not kept for this code.
              if (parameter.Code == IxterenParameterCode.build_info) // Complex data structure, defined by in firmware
              {
                // Elements are listed in field order with their types; CHAR entries carry their
                // character count, e.g. compileTime holds 9 characters.
                parameter.Elements = new AdiParameterElement[]
                {
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "infoCookie", Format = AdiParameterFormat.HEX},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "crc32", Format = AdiParameterFormat.HEX},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "crc32Reverser", Format = AdiParameterFormat.HEX},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "majorVersion"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "minorVersion"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "buildNumber"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "revisionNumber"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "compilerVersion"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "softwareType"},
                  new AdiParameterElement(JsonSocketDataType.UINT16){Nickname = "charType"},
                  new AdiParameterElement(JsonSocketDataType.CHAR, 9){Nickname = "compileTime"},
                  new AdiParameterElement(JsonSocketDataType.CHAR, 12){Nickname = "compileDate"},
                  new AdiParameterElement(JsonSocketDataType.CHAR, 16){Nickname = "buildDescriptor"},
                  new AdiParameterElement(JsonSocketDataType.CHAR, 12){Nickname = "buildHost"},
                  new AdiParameterElement(JsonSocketDataType.CHAR, 12){Nickname = "buildUser"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "crc32Program", Format = AdiParameterFormat.HEX},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "supported_hardware", Format = AdiParameterFormat.HEX},
                  new AdiParameterElement(JsonSocketDataType.CHAR, 32){Nickname = "reserved"},
                  new AdiParameterElement(JsonSocketDataType.UINT16){Nickname = "infoMajorVersion"},
                  new AdiParameterElement(JsonSocketDataType.UINT16){Nickname = "infoMinorVersion"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "endOfImageCookie", Format = AdiParameterFormat.HEX},
                };
              }
              else if (parameter.Code == IxterenParameterCode.reset_reasons) // Complex data structure, defined by in firmware
              {
                // Six unsigned 32-bit counters, one per reset cause.
                parameter.Elements = new AdiParameterElement[]
                {
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "power_on_reset"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "software_reset"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "external_or_other_reset"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "internal_watchdog_reset"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "stack_overflow"},
                  new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "heap_overflow"},
                };
              }
              else if (parameter.Code == IxterenParameterCode.internal_params) // Complex data structure, defined by in firmware
              {
                // Decided by whether the catalogue defines any FIELDBUS_TYPE enum entry; the first
                // pass has already read all of them.
                if (enumDescriptor.Exists((i) => i.Group == "FIELDBUS_TYPE")) // Has Fieldbus gateway
                {
                  // Fieldbus layout adds seven memory and heap statistics after the four common
                  // fields.
                  parameter.Elements = new AdiParameterElement[]
                  {
                    new AdiParameterElement(JsonSocketDataType.UINT16){Nickname = "stack_usage_max"},
                    new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "main_loop_frequency", Units = new string[]{ "Hz" }},
                    new AdiParameterElement(JsonSocketDataType.UINT16){Nickname = "anybus_state"},
                    new AdiParameterElement(JsonSocketDataType.BOOL){Nickname = "supervised_by_plc"},
                    new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "size_allocated_now"},
                    new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "size_allocated_max"},
                    new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "number_allocations_now"},
                    new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "number_allocations_max"},
                    new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "number_allocations_total"},
                    new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "heap_total_available"},
                    new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "heap_largest_available"},
                  };
                }
                else // Has no Fieldbus gateway
                {
                  // Only the four fields shared with the fieldbus layout, in the same order.
                  parameter.Elements = new AdiParameterElement[]
                  {
                    new AdiParameterElement(JsonSocketDataType.UINT16){Nickname = "stack_usage_max"},
                    new AdiParameterElement(JsonSocketDataType.UINT32){Nickname = "main_loop_frequency", Units = new string[]{ "Hz" }},
                    new AdiParameterElement(JsonSocketDataType.UINT16){Nickname = "anybus_state"},
                    new AdiParameterElement(JsonSocketDataType.BOOL){Nickname = "supervised_by_plc"},
                  };
                }
              }
              // A parameter is kept only when at least one of its rights is above NO_ACCESS and
              // none of NO_USE, DEBUG, HALL_EDGE or MODBUS_TCP is set.
              if (!(parameter.Read == IxterenUserLevel.NO_ACCESS && parameter.Write == IxterenUserLevel.NO_ACCESS)
                && !parameter.Flags.HasFlag(AdiParameterFlags.NO_USE) // Return only components allowed for user level access; skip hardware defective or discontinued hardware
                && !parameter.Flags.HasFlag(AdiParameterFlags.DEBUG) // Do not return any debug functions
                && !parameter.Flags.HasFlag(AdiParameterFlags.HALL_EDGE)
                && !parameter.Flags.HasFlag(AdiParameterFlags.MODBUS_TCP)
                )
              {
                // Kept parameters stay in the order of their par nodes.
                result.Add(parameter);
              }
            }
            catch (Exception exc)
            {
              // Names the par node in the error, e.g. when a required attribute is missing or an
              // enum name does not parse.
              throw new ErrorInfo(node.OuterXml, exc);
            }
          }
        }
      }
      // Empty when the root did not match or no par node passed the filter.
      return result.ToArray();
    }

    /// <summary>
    /// Opens the file for reading and disposes the stream once parsing returns or throws.
    /// </summary>
    public static AdiParameterDescriptor[] CreateFromXml(string file, IxterenGripperType product)
    {
      using (var stream = File.OpenRead(file))
      {
        return CreateFromXml(stream, product);
      }
    }

    /// <summary>
    /// Maps a known code to its display group; any other code, including values outside the enum,
    /// is Ungrouped. Used by the constructor and CreateFromJson.
    /// </summary>
    public static AdiParameterGroup GetDefaultGroup(IxterenParameterCode code)
    {
      switch (code)
      {
        // Identity and hardware data of the module.
        case IxterenParameterCode.module_type:
        case IxterenParameterCode.serial_no_txt:
        case IxterenParameterCode.order_no_txt:
        case IxterenParameterCode.production_date:
        case IxterenParameterCode.processor_id:
        case IxterenParameterCode.serial_no_num:
        case IxterenParameterCode.fieldbus_type:
        case IxterenParameterCode.mac_addr:
        case IxterenParameterCode.slave_id:
        case IxterenParameterCode.compat_mode:
        case IxterenParameterCode.hw_platform:
          return AdiParameterGroup.Identification;
        // Firmware build and version data.
        case IxterenParameterCode.sw_build_date:
        case IxterenParameterCode.sw_build_time:
        case IxterenParameterCode.sw_version_num:
        case IxterenParameterCode.sw_version_txt:
        case IxterenParameterCode.comm_version_txt:
        case IxterenParameterCode.build_info:
          return AdiParameterGroup.Software;
        // Positioning, speed, acceleration and travel limits.
        case IxterenParameterCode.set_pos:
        case IxterenParameterCode.set_vel:
        case IxterenParameterCode.set_acc:
        case IxterenParameterCode.actual_pos:
        case IxterenParameterCode.actual_vel:
        case IxterenParameterCode.actual_pos_mse:
        case IxterenParameterCode.brk_release_time:
        case IxterenParameterCode.use_softlimits:
        case IxterenParameterCode.max_phys_stroke:
        case IxterenParameterCode.ref_type:
        case IxterenParameterCode.min_pos:
        case IxterenParameterCode.max_pos:
        case IxterenParameterCode.zero_pos_ofs:
        case IxterenParameterCode.min_vel:
        case IxterenParameterCode.max_vel:
        case IxterenParameterCode.min_acc:
        case IxterenParameterCode.max_acc:
        case IxterenParameterCode.min_pos_base:
        case IxterenParameterCode.max_pos_base:
        case IxterenParameterCode.ref_vel:
        case IxterenParameterCode.ref_acc:
        case IxterenParameterCode.jog_acc:
        case IxterenParameterCode.saved_me_status:
          return AdiParameterGroup.Motion;
        // Gripping force, direction and workpiece detection settings.
        case IxterenParameterCode.set_force:
        case IxterenParameterCode.grp_dir:
        case IxterenParameterCode.grp_prehold_time:
        case IxterenParameterCode.wp_lost_dst:
        case IxterenParameterCode.wp_release_delta:
        case IxterenParameterCode.grp_no_wp_tol:
        case IxterenParameterCode.grp_calib_param:
        case IxterenParameterCode.grp_pos_margin:
        case IxterenParameterCode.grp_prepos_delta:
        case IxterenParameterCode.mb_detect_time:
        case IxterenParameterCode.max_grp_vel:
        case IxterenParameterCode.min_grp_force:
        case IxterenParameterCode.max_grp_force:
        case IxterenParameterCode.max_grp_force_sm:
        case IxterenParameterCode.max_allow_force:
          return AdiParameterGroup.Gripping;
        // Controller gains and time constants for current, velocity and position.
        case IxterenParameterCode.ctrl_cur_kr:
        case IxterenParameterCode.ctrl_cur_tn:
        case IxterenParameterCode.ctrl_cur_td:
        case IxterenParameterCode.ctrl_vel_kr:
        case IxterenParameterCode.ctrl_vel_tn:
        case IxterenParameterCode.ctrl_vel_td:
        case IxterenParameterCode.ctrl_pos_kr:
        case IxterenParameterCode.ctrl_pos_tn:
        case IxterenParameterCode.ctrl_pos_td:
        case IxterenParameterCode.ctrl_ffwd_vel:
          return AdiParameterGroup.Controller;
        // Temperature limits, readings and related motor values.
        case IxterenParameterCode.min_err_lgc_temp:
        case IxterenParameterCode.max_err_lgc_temp:
        case IxterenParameterCode.min_err_mot_temp:
        case IxterenParameterCode.max_err_mot_temp:
        case IxterenParameterCode.meas_lgc_temp:
        case IxterenParameterCode.meas_mot_temp:
        case IxterenParameterCode.min_rec_lgc_temp:
        case IxterenParameterCode.max_rec_lgc_temp:
        case IxterenParameterCode.min_rec_mot_temp:
        case IxterenParameterCode.max_rec_mot_temp:
        case IxterenParameterCode.min_wrn_lgc_temp:
        case IxterenParameterCode.max_wrn_lgc_temp:
        case IxterenParameterCode.min_wrn_mot_temp:
        case IxterenParameterCode.max_wrn_mot_temp:
        case IxterenParameterCode.mot_resistor:
        case IxterenParameterCode.mot_tp_volt_off:
          return AdiParameterGroup.Temperature;
        // Voltage limits and readings.
        case IxterenParameterCode.max_vector_len:
        case IxterenParameterCode.min_err_mot_volt:
        case IxterenParameterCode.max_err_mot_volt:
        case IxterenParameterCode.min_err_lgc_volt:
        case IxterenParameterCode.max_err_lgc_volt:
        case IxterenParameterCode.meas_lgc_volt:
        case IxterenParameterCode.meas_mot_volt:
        case IxterenParameterCode.min_wrn_mot_volt:
        case IxterenParameterCode.max_wrn_mot_volt:
        case IxterenParameterCode.min_wrn_lgc_volt:
        case IxterenParameterCode.max_wrn_lgc_volt:
          return AdiParameterGroup.Voltage;
        // Operating counters and reset history.
        case IxterenParameterCode.last_shutdown_ok:
        case IxterenParameterCode.reset_reasons:
        case IxterenParameterCode.system_uptime:
        case IxterenParameterCode.busy_h:
        case IxterenParameterCode.ctrl_active_h:
        case IxterenParameterCode.busy_h_s:
        case IxterenParameterCode.ctrl_active_h_s:
        case IxterenParameterCode.statistics:
        case IxterenParameterCode.summed_dst:
          return AdiParameterGroup.Statistics;
        // Everything unlisted falls back to Ungrouped.
        default:
          return AdiParameterGroup.Ungrouped;
      }
    }
  }
}
