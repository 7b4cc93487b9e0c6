// Replacement for the SimpleJSON library: the JSONNode members that JsonSocket calls, with its own small parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Selvinex.Foreign.SimpleJSON
{
    /// <summary>
    /// A parsed JSON value. A key or index that is not there gives a node of type None, which
    /// compares equal to null, converts to a null string and reads as 0, as in SimpleJSON.
    /// </summary>
    public class JSONNode
    {
        private readonly string value;
        private readonly List<JSONNode> items;
        private readonly List<KeyValuePair<string, JSONNode>> members;

        public JSONNodeType Tag { get; private set; }

        private JSONNode(JSONNodeType tag, string value = null)
        {
            Tag = tag;
            this.value = value;
            if (tag == JSONNodeType.Array) items = new List<JSONNode>();
            if (tag == JSONNodeType.Object) members = new List<KeyValuePair<string, JSONNode>>();
        }

        private static JSONNode Missing => new JSONNode(JSONNodeType.None);

        /// <summary>
        /// The text of a string, number or boolean; null for anything else.
        /// </summary>
        public string Value => Tag == JSONNodeType.String || Tag == JSONNodeType.Number || Tag == JSONNodeType.Boolean ? value : null;

        public int Count => items?.Count ?? members?.Count ?? 0;

        /// <summary>
        /// An array's element, or an object's member in order; None outside the range.
        /// </summary>
        public JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) return Missing;
                return items != null ? items[index] : members[index].Value;
            }
        }

        /// <summary>
        /// An object's member by name; None when the node is no object or lacks the key.
        /// </summary>
        public JSONNode this[string key]
        {
            get
            {
                if (members != null)
                    foreach (var member in members)
                        if (member.Key == key) return member.Value;
                return Missing;
            }
        }

        /// <summary>
        /// A number cut to long and then to its low 32 bits as int, true as 1; 0 for anything else.
        /// </summary>
        public int AsInt
        {
            get
            {
                if (Tag == JSONNodeType.Boolean) return value == "true" ? 1 : 0;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? (int)(long)number : 0;
            }
        }

        public static implicit operator string(JSONNode node) => node?.Value;

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aIsNull = IsNull(a);
            bool bIsNull = b == null || (b is JSONNode node && IsNull(node));
            return aIsNull && bIsNull;
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj) => this == obj;

        public override int GetHashCode() => base.GetHashCode();

        private static bool IsNull(JSONNode node) => ReferenceEquals(node, null) || node.Tag == JSONNodeType.None || node.Tag == JSONNodeType.NullValue;

        /// <summary>
        /// Parses one JSON value; a syntax error throws FormatException.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            int position = 0;
            JSONNode result = ParseValue(text, ref position);
            SkipSpace(text, ref position);
            if (position != text.Length) throw Error(position);
            return result;
        }

        private static FormatException Error(int position) => new FormatException("Invalid JSON at position " + position + ".");

        private static void SkipSpace(string s, ref int p)
        {
            while (p < s.Length && char.IsWhiteSpace(s[p])) p++;
        }

        private static JSONNode ParseValue(string s, ref int p)
        {
            SkipSpace(s, ref p);
            if (p >= s.Length) throw Error(p);
            char c = s[p];
            if (c == '{')
            {
                var node = new JSONNode(JSONNodeType.Object);
                p++;
                SkipSpace(s, ref p);
                if (p < s.Length && s[p] == '}') { p++; return node; }
                while (true)
                {
                    SkipSpace(s, ref p);
                    if (p >= s.Length || s[p] != '"') throw Error(p);
                    string key = ParseString(s, ref p);
                    SkipSpace(s, ref p);
                    if (p >= s.Length || s[p] != ':') throw Error(p);
                    p++;
                    node.members.Add(new KeyValuePair<string, JSONNode>(key, ParseValue(s, ref p)));
                    SkipSpace(s, ref p);
                    if (p < s.Length && s[p] == ',') { p++; continue; }
                    if (p < s.Length && s[p] == '}') { p++; return node; }
                    throw Error(p);
                }
            }
            if (c == '[')
            {
                var node = new JSONNode(JSONNodeType.Array);
                p++;
                SkipSpace(s, ref p);
                if (p < s.Length && s[p] == ']') { p++; return node; }
                while (true)
                {
                    node.items.Add(ParseValue(s, ref p));
                    SkipSpace(s, ref p);
                    if (p < s.Length && s[p] == ',') { p++; continue; }
                    if (p < s.Length && s[p] == ']') { p++; return node; }
                    throw Error(p);
                }
            }
            if (c == '"') return new JSONNode(JSONNodeType.String, ParseString(s, ref p));
            foreach (var word in new[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(s, p, word, 0, word.Length) == 0)
                {
                    p += word.Length;
                    return word == "null" ? new JSONNode(JSONNodeType.NullValue) : new JSONNode(JSONNodeType.Boolean, word);
                }
            }
            int start = p;
            while (p < s.Length && (char.IsDigit(s[p]) || "+-.eE".IndexOf(s[p]) >= 0)) p++;
            string number = s.Substring(start, p - start);
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) throw Error(start);
            return new JSONNode(JSONNodeType.Number, number);
        }

        private static string ParseString(string s, ref int p)
        {
            var text = new StringBuilder();
            p++;
            while (p < s.Length && s[p] != '"')
            {
                char c = s[p++];
                if (c != '\\') { text.Append(c); continue; }
                if (p >= s.Length) throw Error(p);
                c = s[p++];
                switch (c)
                {
                    case 'b': text.Append('\b'); break;
                    case 'f': text.Append('\f'); break;
                    case 'n': text.Append('\n'); break;
                    case 'r': text.Append('\r'); break;
                    case 't': text.Append('\t'); break;
                    case 'u':
                        if (p + 4 > s.Length || !int.TryParse(s.Substring(p, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code)) throw Error(p);
                        text.Append((char)code);
                        p += 4;
                        break;
                    default: text.Append(c); break;
                }
            }
            if (p >= s.Length) throw Error(p);
            p++;
            return text.ToString();
        }
    }
}
