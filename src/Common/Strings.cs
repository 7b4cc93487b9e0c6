/*
 * Static text helpers for joining items into space-separated text, splitting text into words,
 * reading and writing fixed-size zero-terminated ASCII or UTF-16 fields inside byte buffers,
 * loading a delimited text file into a rectangular grid, and swapping double-quoted parts for
 * numbered placeholders. The byte-field methods work in place on a buffer the caller owns. Their
 * overloads without offset and length cover the whole array.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Selvinex.Common
{
    public static class Strings
    {
        /// <summary>
        /// Concatenates the specified items to a "word sequence", an empty string if the respective array is null.
        /// </summary>
        /// <param name="objects">Items to concatenate.</param>
        /// <returns>Concatenated items, an empty string if the respective array is null.</returns>
        public static string WordSequence(params object[] objects)
        {
            // string.Join turns null items into empty text, and Trim removes the spaces that empty
            // first or last items leave at the ends.
            return objects != null ? string.Join(" ", objects).Trim() : string.Empty;
        }

        /// <summary>
        /// Returns "words" dependent on division.
        /// </summary>
        /// <param name="s">String to scan.</param>
        /// <param name="divider">Divisor determining words.</param>
        /// <returns>Words.</returns>
        public static string[] GetWords(string s, string divider)
        {
            // Repeated or leading dividers give no empty words, e.g. "a  b" split on " " gives
            // ["a", "b"].
            return s.Split(new[] { divider }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Separates whitespaces.
        /// </summary>
        /// <param name="s">String to scan.</param>
        /// <returns>Words.</returns>
        public static string[] GetWords(string s)
        {
            return GetWords(s, " ");
        }

        public static string AddEllipsis(string text)
        {
            return string.Format("{0}...", text);
        }

        /// <summary>
        /// Extracts an ASCII null terminated string from a specified section in data.
        /// Only real characters are extracted, control characters are ignored. The section length refers to its bytes.
        /// </summary>
        /// <param name="data">Data to scan.</param>
        /// <param name="offset">Array index indicating section start.</param>
        /// <param name="length">Section length in bytes.</param>
        /// <returns>String respectively empty string if no real characters were found.</returns>
        public static string FromNullTerminated(byte[] data, int offset, int length)
        {
            var text = string.Empty;

            for (var i = 0; i < length; i++)
            {
                // The first zero byte ends the text even if later bytes in the section are
                // non-zero.
                if (data[i + offset] == 0)
                    break;
                // Bytes from 128 up map straight to the chars U+0080 to U+00FF, not through an
                // encoding.
                if (data[i + offset] >= 32)
                    text += ((char)data[i + offset]).ToString();
            }

            return text;
        }

        public static string FromNullTerminated(byte[] data)
        {
            return FromNullTerminated(data, 0, data.Length);
        }

        /// <summary>
        /// Writes an ASCII null terminated string into a specified section in data.
        /// The section length refers to its bytes and will be filled up with zeros if string length is smaller.
        /// </summary>
        /// <param name="text">Text to write.</param>
        /// <param name="data">Data to edit.</param>
        /// <param name="offset">Array index indicating section start.</param>
        /// <param name="length">Section length in bytes.</param>
        public static void ToNullTerminated(string text, byte[] data, int offset, int length)
        {
            var bytes = Encoding.ASCII.GetBytes(text);

            // Encoding.ASCII turns characters outside ASCII into '?'. Longer text is cut at length
            // and then no zero byte is written, while shorter text leaves the rest of the section
            // zeroed.
            for (var i = 0; i < length; i++)
                data[i + offset] = bytes.Length > i ? bytes[i] : (byte)0;
        }

        public static void ToNullTerminated(string text, byte[] data)
        {
            ToNullTerminated(text, data, 0, data.Length);
        }

        /// <summary>
        /// Extracts an UTF-16 null terminated string from a specified section in data.
        /// Only real characters are extracted, control characters are ignored. The section length refers to its bytes.
        /// </summary>
        /// <param name="data">Data to scan.</param>
        /// <param name="offset">Array index indicating section start.</param>
        /// <param name="length">Section length in bytes.</param>
        /// <returns>String respectively empty string if no real characters were found.</returns>
        public static string FromUnicode(byte[] data, int offset, int length)
        {
            var text = string.Empty;

            // Each char takes two bytes in machine byte order, so a length of 10 reads at most 5
            // chars.
            for (var i = 0; i < length / 2; i++)
            {
                var c = System.BitConverter.ToChar(data, i * 2 + offset);

                if (c == 0)
                    break;
                if (c >= 32)
                    text += c.ToString();
            }

            return text;
        }

        public static string FromUnicode(byte[] data)
        {
            return FromUnicode(data, 0, data.Length);
        }

        public static void ToUnicode(string text, byte[] data, int offset, int length)
        {
            // Encoding.Unicode writes two bytes per char, so a 10-byte section holds 5 chars; the
            // text is cut or zero-padded exactly as in ToNullTerminated.
            var bytes = Encoding.Unicode.GetBytes(text);

            for (var i = 0; i < length; i++)
                data[i + offset] = bytes.Length > i ? bytes[i] : (byte)0;
        }
        
        public static void ToUnicode(string text, byte[] data)
        {
            ToUnicode(text, data, 0, data.Length);
        }

        public static string[,] ReadCsvData(string file, string divider)
        {
            var lines = File.ReadAllLines(file);

            var columns = 0;
            // The grid is as wide as the line with the most fields, e.g. the lines "1;2;3" and "4"
            // give 3 columns.
            lines.ToList().ForEach(i => columns = System.Math.Max(columns, i.Split(new[] { divider }, System.StringSplitOptions.None).Length));

            var data = new string[lines.Length, columns];

            for (var line = 0; line < lines.Length; line++)
            {
                var parts = lines[line].Split(new[] { divider }, System.StringSplitOptions.None);

                // Shorter lines are padded with empty strings, so no cell is null; dividers inside
                // quotes are not treated specially.
                for (var column = 0; column < columns; column++)
                    data[line, column] = column < parts.Length ? parts[column] : string.Empty;
            }

            return data;
        }

        public static string ExtractSubstrings(string s, string sign, out string[] substrings)
        {
            var list = new List<string>();

            // Splitting on the quote character puts the quoted text at the odd indexes.
            var parts = s.Split('"');

            for (var i = 1; i < parts.Length; i += 2)
            {
                list.Add(parts[i]);
                // E.g. s = a "b c" d with sign # gives "a #0 d" and substrings ["b c"]. An
                // unclosed final quote still counts its tail as a substring, and the quote
                // characters themselves are dropped.
                parts[i] = sign + (list.Count - 1);
            }

            substrings = list.ToArray();

            return string.Concat(parts);
        }
    }
}
