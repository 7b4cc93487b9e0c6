/*
 * Holds the metadata of one device parameter as a value type, where the length of the unit array
 * is the number of values. The constructors set every string to empty and every limit to null, so
 * a newly built element always has a Name and a Quantity. The default struct value leaves Units
 * null, and reading Quantity on it throws.
 */
using System;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.IXTEREN {
    public struct AdiParameterElement {

        public string Nickname, English, German;
        public JsonSocketDataType Type;
        public string[] Units;
        public int Quantity => Units.Length;
        public double? Minimum, Maximum, Standard;
        public AdiParameterFormat Format;
        public NamedValue<int>[] Enumeration;

        /// <summary>
        /// Every type except CHAR, OCTET and UNDEFINED counts as numeric, so BOOL, ENUM and the
        /// BITS types count as numeric too.
        /// </summary>
        public bool IsNumeric =>
            Type != JsonSocketDataType.CHAR &&
            Type != JsonSocketDataType.OCTET &&
            Type != JsonSocketDataType.UNDEFINED;

        public int SingleSize {

            get {

                // Gives the byte width of one value, for example 2 for SINT16. UNDEFINED and any
                // unlisted type throw NotSupportedException, so callers must handle that case.
                switch (Type) {

                    case JsonSocketDataType.BOOL:
                    case JsonSocketDataType.SINT8:
                    case JsonSocketDataType.UINT8:
                    case JsonSocketDataType.CHAR:
                    case JsonSocketDataType.ENUM:
                    case JsonSocketDataType.BITS8:
                    case JsonSocketDataType.OCTET:
                        return 1;

                    case JsonSocketDataType.SINT16:
                    case JsonSocketDataType.UINT16:
                    case JsonSocketDataType.BITS16:
                        return 2;

                    case JsonSocketDataType.SINT32:
                    case JsonSocketDataType.UINT32:
                    case JsonSocketDataType.BITS32:
                    case JsonSocketDataType.FLOAT:
                        return 4;

                    case JsonSocketDataType.SINT64:
                    case JsonSocketDataType.UINT64:
                        return 8;

                    default:
                        throw new NotSupportedException();

                }

            }

        }

        public string Name {

            get {
                // If the label for the current language is null or whitespace, Nickname is used,
                // not the other language's label. For example, a blank German label under a German
                // UI gives the nickname.
                string name = Localizer.IsGerman ? German : English;
                return string.IsNullOrWhiteSpace(name) ? Nickname : name;
            }

        }

        public AdiParameterElement(JsonSocketDataType type, int quantity) {

            Nickname = English = German = string.Empty;
            Type = type;

            Units = new string[quantity];
            // Each unit slot is set to empty so none is null, even when quantity is 0.
            for (int i = 0; i < Units.Length; i++) Units[i] = string.Empty;

            Minimum = Maximum = Standard = null;
            Format = AdiParameterFormat.DEFAULT;
            Enumeration = new NamedValue<int>[0];

        }

        /// <summary>
        /// Creates an element with a quantity of one value.
        /// </summary>
        public AdiParameterElement(JsonSocketDataType type): this(type, 1) { }

        public override string ToString() => Nickname;

    }

}
