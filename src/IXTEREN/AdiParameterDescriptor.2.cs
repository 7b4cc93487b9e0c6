using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.IXTEREN
{
    //Represents a user-friendly description of an ADI parameter, including:

    //Code and nickname.
    //Localizations of the names in English and German.
    //Access levels for read and write operations.
    //Group to organize parameters.
    //Boolean flags for reset, reboot, eeprom, and debug properties.
    //Enumeration values appropriate for the parameter.
    //Elements with type, quantity, value boundaries, standard value, unit and format.
    public struct AdiParameterDescriptor
    {
        #region Public Properties

        public IxterenParameterCode Code;
        /// <summary>
        /// The code is formatted as four upper-case hex digits. For example, 300 becomes "0x012C".
        /// </summary>
        public string CodeAsHex { get { return string.Format("0x{0:X4}", (ushort)Code); } }

        public string Nickname;

        public string English;
        public string German;
        public string Name
        {
            get
            {
                // An empty or blank localized name falls back to the nickname, so descriptors
                // built from socket metadata, whose localized names are empty, still display a
                // name.
                string name = Localizer.IsGerman ? this.German : this.English; // preferred display language
                return string.IsNullOrWhiteSpace(name) ? this.Nickname : name;
            }
        }

        public IxterenUserLevel Read;
        public IxterenUserLevel Write;

        public AdiParameterGroup Group;

        public bool Reset;
        public bool Reboot;
        public bool Eeprom;
        public bool Debug;

        //  Enumeration of NamedValue items for the parameter.
        public NamedValue<int>[] Enumeration;

        public AdiParameterElement[] Elements;

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return Strings.WordSequence(this.CodeAsHex, this.Nickname);
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Builds a descriptor from socket metadata. This source has no localized names, group,
        /// flags, unit or format, so those get neutral values. The enumeration is passed in by the
        /// caller.
        /// </summary>
        public static AdiParameterDescriptor CreateFromJson(JsonSocketAdiMetadata metadata, params NamedValue<int>[] enumeration)
        {
            AdiParameterDescriptor result;

            result.Code = (IxterenParameterCode)metadata.InstanceNumber;
            result.Nickname = metadata.InstanceName;
            result.English = string.Empty;
            result.German = string.Empty;
            // Access comes only from bits 0 and 1 of the first element descriptor and applies to
            // the whole parameter. A set bit revokes access, and a clear bit leaves it at
            // Administrator. For example, a descriptor of 0x2 gives Read = Administrator and Write
            // = Revoked.
            result.Read = ((metadata.ElementDescriptors[0] & 0x1) != 0x0 ? IxterenUserLevel.Revoked : IxterenUserLevel.Administrator);
            result.Write = ((metadata.ElementDescriptors[0] & 0x2) != 0x0 ? IxterenUserLevel.Revoked : IxterenUserLevel.Administrator);
            result.Group = AdiParameterGroup.Ungrouped;
            result.Reset = false;
            result.Reboot = false;
            result.Eeprom = false;
            result.Debug = false;
            result.Enumeration = enumeration;
            // The number of element descriptors sets the element count. ElementTypes, and
            // ElementNames or ElementQuantities when present, must hold at least as many entries.
            result.Elements = new AdiParameterElement[metadata.ElementDescriptors.Length];
            // This is the byte position of the current element inside the packed minimum, maximum
            // and default buffers.
            int offset = 0;

            for (int i = 0; i < result.Elements.Length; i++)
            {
                AdiParameterElement element;

                // Without element names, every element takes the parameter's nickname.
                element.Nickname = metadata.ElementNames != null ? metadata.ElementNames[i] : result.Nickname;
                element.English = string.Empty;
                element.German = string.Empty;

                element.Type = metadata.ElementTypes[i];

                // Without per-element quantities, every element uses the parameter's
                // NumberOfElements.
                element.Quantity = (metadata.ElementQuantities != null ? metadata.ElementQuantities[i] : metadata.NumberOfElements);

                element.Minimum = null;
                element.Maximum = null;
                element.Standard = null;

                // Limits and standard are decoded only for scalar elements. Array elements, and
                // types not listed below, keep null for all three.
                if (element.Quantity == 1)
                {
                    if (element.Type == JsonSocketDataType.SINT8)
                    {
                        // A minimum at the type's lowest value, or a maximum at its highest, is
                        // treated as "no limit" and becomes null. A zero default also becomes
                        // null, so a real default of 0 cannot be told apart from having none.
                        // Every branch below follows the same rule.
                        element.Minimum = (metadata.MinimumValue == null || (sbyte)metadata.MinimumValue[offset] <= sbyte.MinValue ? (double?)null : (double)(sbyte)metadata.MinimumValue[offset]);
                        element.Maximum = (metadata.MaximumValue == null || (sbyte)metadata.MaximumValue[offset] >= sbyte.MaxValue ? (double?)null : (double)(sbyte)metadata.MaximumValue[offset]);
                        element.Standard = (metadata.DefaultValue == null || (sbyte)metadata.DefaultValue[offset] == 0 ? (double?)null : (double)(sbyte)metadata.DefaultValue[offset]);
                    }
                    else if ((element.Type == JsonSocketDataType.UINT8) || (element.Type == JsonSocketDataType.ENUM))
                    {
                        // For unsigned types the lowest value is 0, so a minimum of 0 becomes null
                        // as well.
                        element.Minimum = (metadata.MinimumValue == null || metadata.MinimumValue[offset] <= byte.MinValue ? (double?)null : (double)metadata.MinimumValue[offset]);
                        element.Maximum = (metadata.MaximumValue == null || metadata.MaximumValue[offset] >= byte.MaxValue ? (double?)null : (double)metadata.MaximumValue[offset]);
                        element.Standard = (metadata.DefaultValue == null || metadata.DefaultValue[offset] == 0 ? (double?)null : (double)metadata.DefaultValue[offset]);
                    }
                    else if (element.Type == JsonSocketDataType.SINT16)
                    {
                        // Bytes are decoded the same way for every buffer, so all three buffers
                        // must share one layout and one byte order.
                        element.Minimum = (metadata.MinimumValue == null || BitConverter.ToInt16(Bytes.Extract(metadata.MinimumValue, offset, 2, true), 0) <= short.MinValue
                                           ? (double?)null
                                           : (double)BitConverter.ToInt16(Bytes.Extract(metadata.MinimumValue, offset, 2, true), 0));

                        element.Maximum = (metadata.MaximumValue == null || BitConverter.ToInt16(Bytes.Extract(metadata.MaximumValue, offset, 2, true), 0) >= short.MaxValue
                                           ? (double?)null
                                           : (double)BitConverter.ToInt16(Bytes.Extract(metadata.MaximumValue, offset, 2, true), 0));

                        element.Standard = (metadata.DefaultValue == null || BitConverter.ToInt16(Bytes.Extract(metadata.DefaultValue, offset, 2, true), 0) == 0
                                            ? (double?)null
                                            : (double)BitConverter.ToInt16(Bytes.Extract(metadata.DefaultValue, offset, 2, true), 0));
                    }
                    else if (element.Type == JsonSocketDataType.UINT16)
                    {
                        element.Minimum = (metadata.MinimumValue == null || BitConverter.ToUInt16(Bytes.Extract(metadata.MinimumValue, offset, 2, true), 0) <= ushort.MinValue
                                           ? (double?)null
                                           : (double)BitConverter.ToUInt16(Bytes.Extract(metadata.MinimumValue, offset, 2, true), 0));

                        element.Maximum = (metadata.MaximumValue == null || BitConverter.ToUInt16(Bytes.Extract(metadata.MaximumValue, offset, 2, true), 0) >= ushort.MaxValue
                                           ? (double?)null
                                           : (double)BitConverter.ToUInt16(Bytes.Extract(metadata.MaximumValue, offset, 2, true), 0));

                        element.Standard = (metadata.DefaultValue == null || BitConverter.ToUInt16(Bytes.Extract(metadata.DefaultValue, offset, 2, true), 0) == 0
                                            ? (double?)null
                                            : (double)BitConverter.ToUInt16(Bytes.Extract(metadata.DefaultValue, offset, 2, true), 0));
                    }
                    else if (element.Type == JsonSocketDataType.SINT32)
                    {
                        element.Minimum = (metadata.MinimumValue == null || BitConverter.ToInt32(Bytes.Extract(metadata.MinimumValue, offset, 4, true), 0) <= int.MinValue
                                           ? (double?)null
                                           : (double)BitConverter.ToInt32(Bytes.Extract(metadata.MinimumValue, offset, 4, true), 0));

                        element.Maximum = (metadata.MaximumValue == null || BitConverter.ToInt32(Bytes.Extract(metadata.MaximumValue, offset, 4, true), 0) >= int.MaxValue
                                           ? (double?)null
                                           : (double)BitConverter.ToInt32(Bytes.Extract(metadata.MaximumValue, offset, 4, true), 0));

                        element.Standard = (metadata.DefaultValue == null || BitConverter.ToInt32(Bytes.Extract(metadata.DefaultValue, offset, 4, true), 0) == 0
                                            ? (double?)null
                                            : (double)BitConverter.ToInt32(Bytes.Extract(metadata.DefaultValue, offset, 4, true), 0));
                    }
                    else if (element.Type == JsonSocketDataType.UINT32)
                    {
                        element.Minimum = (metadata.MinimumValue == null || BitConverter.ToUInt32(Bytes.Extract(metadata.MinimumValue, offset, 4, true), 0) <= uint.MinValue
                                           ? (double?)null
                                           : (double)BitConverter.ToUInt32(Bytes.Extract(metadata.MinimumValue, offset, 4, true), 0));

                        element.Maximum = (metadata.MaximumValue == null || BitConverter.ToUInt32(Bytes.Extract(metadata.MaximumValue, offset, 4, true), 0) >= uint.MaxValue
                                           ? (double?)null
                                           : (double)BitConverter.ToUInt32(Bytes.Extract(metadata.MaximumValue, offset, 4, true), 0));

                        element.Standard = (metadata.DefaultValue == null || BitConverter.ToUInt32(Bytes.Extract(metadata.DefaultValue, offset, 4, true), 0) == 0
                                            ? (double?)null
                                            : (double)BitConverter.ToUInt32(Bytes.Extract(metadata.DefaultValue, offset, 4, true), 0));
                    }
                    else if (element.Type == JsonSocketDataType.SINT64)
                    {
                        element.Minimum = (metadata.MinimumValue == null || BitConverter.ToInt64(Bytes.Extract(metadata.MinimumValue, offset, 8, true), 0) <= long.MinValue
                                           ? (double?)null
                                           : (double)BitConverter.ToInt64(Bytes.Extract(metadata.MinimumValue, offset, 8, true), 0));

                        element.Maximum = (metadata.MaximumValue == null || BitConverter.ToInt64(Bytes.Extract(metadata.MaximumValue, offset, 8, true), 0) >= long.MaxValue
                                           ? (double?)null
                                           : (double)BitConverter.ToInt64(Bytes.Extract(metadata.MaximumValue, offset, 8, true), 0));

                        element.Standard = (metadata.DefaultValue == null || BitConverter.ToInt64(Bytes.Extract(metadata.DefaultValue, offset, 8, true), 0) == 0
                                            ? (double?)null
                                            : (double)BitConverter.ToInt64(Bytes.Extract(metadata.DefaultValue, offset, 8, true), 0));
                    }
                    else if (element.Type == JsonSocketDataType.UINT64)
                    {
                        element.Minimum = (metadata.MinimumValue == null || BitConverter.ToUInt64(Bytes.Extract(metadata.MinimumValue, offset, 8, true), 0) <= ulong.MinValue
                                           ? (double?)null
                                           : (double)BitConverter.ToUInt64(Bytes.Extract(metadata.MinimumValue, offset, 8, true), 0));

                        element.Maximum = (metadata.MaximumValue == null || BitConverter.ToUInt64(Bytes.Extract(metadata.MaximumValue, offset, 8, true), 0) >= ulong.MaxValue
                                           ? (double?)null
                                           : (double)BitConverter.ToUInt64(Bytes.Extract(metadata.MaximumValue, offset, 8, true), 0));

                        element.Standard = (metadata.DefaultValue == null || BitConverter.ToUInt64(Bytes.Extract(metadata.DefaultValue, offset, 8, true), 0) == 0
                                            ? (double?)null
                                            : (double)BitConverter.ToUInt64(Bytes.Extract(metadata.DefaultValue, offset, 8, true), 0));
                    }
                    else if (element.Type == JsonSocketDataType.FLOAT)
                    {
                        // The negated comparison also turns NaN into null, because every
                        // comparison with NaN is false.
                        element.Minimum = (metadata.MinimumValue == null || !(BitConverter.ToSingle(Bytes.Extract(metadata.MinimumValue, offset, 4, true), 0) > float.MinValue)
                                           ? (double?)null
                                           : (double)BitConverter.ToSingle(Bytes.Extract(metadata.MinimumValue, offset, 4, true), 0));

                        element.Maximum = (metadata.MaximumValue == null || !(BitConverter.ToSingle(Bytes.Extract(metadata.MaximumValue, offset, 4, true), 0) < float.MaxValue)
                                           ? (double?)null
                                           : (double)BitConverter.ToSingle(Bytes.Extract(metadata.MaximumValue, offset, 4, true), 0));

                        element.Standard = (metadata.DefaultValue == null || BitConverter.ToSingle(Bytes.Extract(metadata.DefaultValue, offset, 4, true), 0) == 0
                                            ? (double?)null
                                            : (double)BitConverter.ToSingle(Bytes.Extract(metadata.DefaultValue, offset, 4, true), 0));
                    }
                }

                element.Unit = string.Empty;
                element.Format = AdiParameterFormat.DEFAULT;

                result.Elements[i] = element;
                // Buffers are packed back to back in element order. For example, a UINT16 followed
                // by a SINT32 and then a third element gives offsets 0, 2 and 6. The offset also
                // advances past array elements and undecoded types, so later scalars still line
                // up.
                offset += result.Elements[i].SingleSize * result.Elements[i].Quantity;
            }

            return result;
        }

        /// <summary>
        /// Reads ENUMERATIONS and PARAMETERS tables from a "meta" document and returns the
        /// parameters in document order. The first malformed row stops the whole load with an
        /// ErrorInfo.
        /// </summary>
        public static AdiParameterDescriptor[] CreateFromXml(Stream stream)
        {
            List<AdiParameterDescriptor> result = new List<AdiParameterDescriptor>();

            XmlDocument document = new XmlDocument();
            document.Load(stream);
            // Any other root element yields an empty array rather than an error.
            if (document.DocumentElement.Name == "meta")
            {
                // Enumerations are collected in a pass of their own before any parameter is read,
                // so a PARAMETERS table can refer to an ENUMERATIONS table placed before or after
                // it.
                List<NamedValue<int>> enumeration = new List<NamedValue<int>>();
                foreach (XmlNode node in document.DocumentElement.ChildNodes)
                {
                    if (node.Name == "table")
                    {
                        XmlAttribute attribute;
                        if ((attribute = node.Attributes["name"]) != null && attribute.Value == "ENUMERATIONS")
                        {
                            foreach (XmlNode innerNode in node.ChildNodes)
                            {
                                if (innerNode.Name == "row")
                                {
                                    try
                                    {
                                        // Attributes a, b and c are required, and any of them
                                        // missing throws here. Attributes d and e fall back to
                                        // empty strings. Attribute a becomes the enumeration group
                                        // that parameters match against attribute o.
                                        enumeration.Add(new NamedValue<int>(System.Int32.Parse(innerNode.Attributes["b"].Value), innerNode.Attributes["c"].Value, ((attribute = innerNode.Attributes["d"]) != null ? attribute.Value : string.Empty), ((attribute = innerNode.Attributes["e"]) != null ? attribute.Value : string.Empty), innerNode.Attributes["a"].Value));
                                    }
                                    catch (Exception ex)
                                    {
                                        // The failing row's markup travels with the error, so a
                                        // bad metadata file can be traced to the exact row.
                                        throw new ErrorInfo(innerNode.OuterXml, ex);
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (XmlNode node in document.DocumentElement.ChildNodes)
                {
                    if (node.Name == "table")
                    {
                        XmlAttribute attribute;
                        if ((attribute = node.Attributes["name"]) != null && attribute.Value == "PARAMETERS")
                        {
                            List<AdiParameterElement> elements = new List<AdiParameterElement>();
                            // Rows are walked backwards. A row with attribute a starts a
                            // parameter, and the rows without it that follow it in the file are
                            // that parameter's elements. Going backwards, those element rows are
                            // met first and collected, and then their header row picks them up.
                            // Element rows placed before the first header row are never attached
                            // to anything and are dropped.
                            for (int i = node.ChildNodes.Count - 1; i >= 0; i--)
                            {
                                XmlNode innerNode = node.ChildNodes[i];
                                if (innerNode.Name == "row")
                                {
                                    try
                                    {
                                        AdiParameterElement element;
                                        // Attributes b and g are required on every row, and a
                                        // missing one throws.
                                        element.Nickname = innerNode.Attributes["b"].Value;
                                        element.English = ((attribute = innerNode.Attributes["c"]) != null ? attribute.Value : string.Empty);
                                        element.German = ((attribute = innerNode.Attributes["d"]) != null ? attribute.Value : string.Empty);
                                        // Enum names are matched ignoring case, so "uint16" and
                                        // "UINT16" both parse.
                                        element.Type = (JsonSocketDataType)Enum.Parse(typeof(JsonSocketDataType), innerNode.Attributes["g"].Value, true);
                                        // A missing h means a single value, and missing limits or
                                        // standard stay null.
                                        element.Quantity = ((attribute = innerNode.Attributes["h"]) != null ? System.Int32.Parse(attribute.Value) : 1);
                                        element.Minimum = ((attribute = innerNode.Attributes["i"]) != null ? (double?)Double.Parse(attribute.Value, CultureInfo.InvariantCulture) : null);
                                        element.Maximum = ((attribute = innerNode.Attributes["j"]) != null ? (double?)Double.Parse(attribute.Value, CultureInfo.InvariantCulture) : null);
                                        element.Standard = ((attribute = innerNode.Attributes["k"]) != null ? (double?)Double.Parse(attribute.Value, CultureInfo.InvariantCulture) : null);
                                        element.Unit = ((attribute = innerNode.Attributes["l"]) != null ? attribute.Value : string.Empty);
                                        element.Format = ((attribute = innerNode.Attributes["m"]) != null ? (AdiParameterFormat)Enum.Parse(typeof(AdiParameterFormat), attribute.Value, true) : AdiParameterFormat.DEFAULT);
                                        if (innerNode.Attributes["a"] != null)
                                        {
                                            AdiParameterDescriptor metadata;
                                            // Only the text after the first two characters is
                                            // parsed, as hex. For example "0x012C" becomes 300, so
                                            // the code text must carry a two-character prefix.
                                            metadata.Code = (IxterenParameterCode)System.Int32.Parse(innerNode.Attributes["a"].Value.Substring(2), NumberStyles.HexNumber);
                                            metadata.Nickname = element.Nickname;
                                            metadata.English = element.English;
                                            metadata.German = element.German;
                                            // Read and write levels are required on header rows.
                                            metadata.Read = (IxterenUserLevel)Enum.Parse(typeof(IxterenUserLevel), innerNode.Attributes["e"].Value, true);
                                            metadata.Write = (IxterenUserLevel)Enum.Parse(typeof(IxterenUserLevel), innerNode.Attributes["f"].Value, true);
                                            metadata.Group = ((attribute = innerNode.Attributes["n"]) != null ? (AdiParameterGroup)Enum.Parse(typeof(AdiParameterGroup), attribute.Value, true) : AdiParameterGroup.Ungrouped);
                                            // These flags depend only on whether the attribute is
                                            // present. Any value, even "false" or an empty string,
                                            // sets the flag.
                                            metadata.Reset = (innerNode.Attributes["p"] != null);
                                            metadata.Reboot = (innerNode.Attributes["q"] != null);
                                            metadata.Eeprom = (innerNode.Attributes["r"] != null);
                                            metadata.Debug = (innerNode.Attributes["s"] != null);
                                            // The lambda reads the shared attribute variable. That
                                            // is fine only because FindAll finishes before the
                                            // variable is assigned again.
                                            metadata.Enumeration = ((attribute = innerNode.Attributes["o"]) != null ? enumeration.FindAll(j => j.Group == attribute.Value).ToArray() : new NamedValue<int>[0]);
                                            // When a header row has element rows after it, those
                                            // rows are the elements, and the element built from
                                            // the header's own attributes is not used. When it has
                                            // none, the header describes itself as a single
                                            // element.
                                            metadata.Elements = (elements.Count > 0 ? elements.ToArray() : new AdiParameterElement[] { element });
                                            // Inserting at the front while walking backwards keeps
                                            // parameters in document order. Inserting at the front
                                            // of elements does the same for elements.
                                            result.Insert(0, metadata);
                                            // The list is cleared so element rows are never shared
                                            // with the next header found further up.
                                            elements.Clear();
                                        }
                                        else
                                        {
                                            elements.Insert(0, element);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The failing row's markup is attached, so the caller can
                                        // locate the faulty row.
                                        throw new ErrorInfo(innerNode.OuterXml, ex);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// The file stays open only while it is being parsed.
        /// </summary>
        public static AdiParameterDescriptor[] CreateFromXml(string file)
        {
            using (Stream stream = File.OpenRead(file))
                return AdiParameterDescriptor.CreateFromXml(stream);
        }

        #endregion
    }
}
