using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Selvinex.Common
{
    /// <summary>
    /// Represents a static class to handle string conversions.
    /// </summary>
    public static class Strings
    {
        #region Byte conversions

        /// <summary>
        /// Create text conjunction from array of words. If argument objects is
        /// null, returns empty string.
        /// </summary>
        /// <param name="objects">Objects.</param>
        /// <returns>Text separated by spaces.</returns>
        public static string WordSequence(params object[] objects)
        {
            // Check
            if (objects == null)
            {
                // Only a null array is special here. Otherwise elements are joined with one space
                // each and only the ends are trimmed.
                return string.Empty;
            }

            // Return text separated by spaces
            return string.Join(" ", objects).Trim();
        }

        /// <summary>
        /// Get array of words from divider separated text.
        /// </summary>
        /// <param name="s">Divider separated text.</param>
        /// <param name="divider">Divider string.</param>
        /// <returns>Array of words.</returns>
        public static string[] GetWords(
            string s,
            string divider)
        {
            // Empty entries are dropped, so repeated, leading or trailing dividers yield no empty
            // words. For example, " a  b " split on a space gives [a, b]. A null s throws.
            return s.Split(
                new string[] { divider },
                StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Get array of words from spaces separated text.
        /// </summary>
        /// <param name="s">Space separated text.</param>
        /// <returns>Array of words.</returns>
        public static string[] GetWords(string s)
        {
            return GetWords(s, " ");
        }

        /// <summary>
        /// Adds three characters at the end of the string.
        /// </summary>
        /// <param name="text">Text string.</param>
        /// <returns>Text with three additional characters.</returns>
        public static string AddEllipsis(string text)
        {
            return string.Format("{0}...", text);
        }

        /// <summary>
        /// Converts 0-terminated ASCII encoded data into string with defined
        /// maximal length. Ignores control characters.
        /// </summary>
        /// <param name="data">Encoded string data.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="length">Maximal length of the string.</param>
        /// <returns>The string.</returns>
        public static string FromNullTerminated(
            byte[] data,
            int offset,
            int length)
        {
            // This reads at most length bytes from offset and stops at the first 0. Bytes below 32
            // are skipped, not replaced, and bytes from 128 up map directly to the char with the
            // same code. For example, 41 0A 42 00 43 gives "AB".
            string result = string.Empty;
            for (int i = 0; i < length; i++)
            {
                if (data[i + offset] == 0)
                {
                    break;
                }
                if (data[i + offset] >= 32)
                {
                    result = result + (char)data[i + offset];
                }
            }
            return result;
        }

        /// <summary>
        /// Converts 0-terminated ASCII encoded data into string. Ignores
        /// control characters.
        /// </summary>
        /// <param name="data">Encoded string data.</param>
        /// <returns>The string.</returns>
        public static string FromNullTerminated(byte[] data)
        {
            return FromNullTerminated(data, 0, data.Length);
        }

        /// <summary>
        /// Converts string into a 0-terminated ASCII encoded data with defined
        /// maximal length.
        /// </summary>
        /// <param name="text">String to encode.</param>
        /// <param name="data">Encoded string data.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="length">Maximal length of the string.</param>
        public static void ToNullTerminated(
            string text,
            byte[] data,
            int offset,
            int length)
        {
            byte[] inBytes = Encoding.ASCII.GetBytes(text);
            for (int i = 0; i < length; i++)
            {
                // Exactly length bytes are written: the text is cut to length and the rest is
                // zeroed. A text of length characters or more leaves no terminating 0.
                // Encoding.ASCII writes '?' for non-ASCII characters. For example, "ABC" with
                // length 5 writes 41 42 43 00 00.
                data[i + offset] =
                    i < inBytes.Length ?
                    inBytes[i] : (byte)0;
            }
        }

        /// <summary>
        /// Converts string into a 0-terminated ASCII encoded data.
        /// </summary>
        /// <param name="text">String to encode.</param>
        /// <param name="data">Encoded string data.</param>
        public static void ToNullTerminated(string text, byte[] data)
        {
            ToNullTerminated(text, data, 0, data.Length);
        }

        /// <summary>
        /// Converts 0-terminated Unicode encoded data into string with defined
        /// maximal length. Ignores control characters.
        /// </summary>
        /// <param name="data">Encoded string data.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="length">Maximal length of the string.</param>
        /// <returns>The string.</returns>
        public static string FromUnicode(
            byte[] data,
            int offset,
            int length)
        {
            string result = string.Empty;
            // Length is in bytes, and length / 2 chars are read in BitConverter order, so an odd
            // trailing byte is ignored. Reading stops at the first 0 char and skips chars below
            // 32.
            for (int i = 0; i < length / 2; i++)
            {
                char c = BitConverter.ToChar(data, i * 2 + offset);
                if (c == 0)
                {
                    break;
                }
                if (c >= 32)
                {
                    result = result + c;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts 0-terminated Unicode encoded data into string. Ignores
        /// control characters.
        /// </summary>
        /// <param name="data">Encoded string data.</param>
        /// <returns>The string.</returns>
        public static string FromUnicode(byte[] data)
        {
            return FromUnicode(data, 0, data.Length);
        }

        /// <summary>
        /// Converts string into a 0-terminated Unicode encoded data with
        /// defined maximal length.
        /// </summary>
        /// <param name="text">String to encode.</param>
        /// <param name="data">Encoded string data.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="length">Maximal length of the string.</param>
        public static void ToUnicode(
            string text,
            byte[] data,
            int offset,
            int length)
        {
            byte[] inBytes = Encoding.Unicode.GetBytes(text);
            for (int i = 0; i < length; i++)
            {
                // Length counts bytes of UTF-16LE output. For example, "AB" with length 6 writes
                // 41 00 42 00 00 00. An odd length can keep only the first byte of a char.
                data[i + offset] =
                    i < inBytes.Length ?
                    inBytes[i] : (byte)0;
            }
        }

        /// <summary>
        /// Converts string into a 0-terminated Unicode encoded data.
        /// </summary>
        /// <param name="text">String to encode.</param>
        /// <param name="data">Encoded string data.</param>
        public static void ToUnicode(string text, byte[] data)
        {
            ToUnicode(text, data, 0, data.Length);
        }

        #endregion
        #region CSV converting

        /// <summary>
        /// Reads comma separated file to two dimensional string array.
        /// </summary>
        /// <param name="file">Path to the `.csv` file.</param>
        /// <param name="divider">Divider of csv data row.</param>
        /// <returns>2D array of string.</returns>
        public static string[,] ReadCsvData(string file, string divider)
        {
            // Read all lines from file
            string[] lines = File.ReadAllLines(file);

            // Get columns count
            int columns = 0;
            // The column count is that of the widest line, and shorter lines are padded with empty
            // strings below. Quotes get no special treatment, so a divider inside quotes still
            // splits. An empty file gives a 0 x 0 array.
            Array.ForEach(
                lines,
                i => columns = Math.Max(
                    columns,
                    i.Split(new string[] { divider },
                    StringSplitOptions.None).Length));

            // Fill array with data
            string[,] result = new string[lines.Length, columns];
            for (int i = 0; i < lines.Length; i++)
            {
                // Get columns of row
                string[] rows = lines[i].Split(
                    new string[] { divider },
                    StringSplitOptions.None);

                // Set column values
                for (int j = 0; j < columns; j++)
                {
                    result[i, j] = j < rows.Length ?
                                   rows[j] : string.Empty;
                }
            }

            // Return array
            return result;
        }

        /// <summary>
        /// Find strings in quotation marks
        /// </summary>
        /// <param name="s">Original string.</param>
        /// <param name="sign">Sign for replacement.</param>
        /// <param name="substrings">Extracted substrings.</param>
        /// <returns>Processed string.</returns>
        public static string ExtractSubstrings(
            string s,
            string sign,
            out string[] substrings)
        {
            // Extract strings in quotation marks
            List<string> extracted = new List<string>();
            // Text between each pair of double quotes goes to substrings and is replaced by sign
            // plus its index, and the quotes are dropped. For example, a "x y" b with sign $ gives
            // a $0 b and [x y]. With an odd number of quotes, the text after the last one counts
            // as quoted.
            string[] split = s.Split(new char[] { '"' });
            for (int i = 1; i < split.Length; i += 2)
            {
                extracted.Add(split[i]);
                split[i] = sign + (extracted.Count - 1);
            }
            substrings = extracted.ToArray();
            return string.Concat(split);
        }

        #endregion
    }
}
