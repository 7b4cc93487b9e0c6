using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Selvinex.Common
{
    /// <summary>
    /// Byte array helpers: joining, cutting, comparing and searching buffers, hex text, structure
    /// marshalling and the CRC-16 that the module protocols append to their frames.
    /// </summary>
    public static class Bytes
    {
        /// <summary>
        /// Joins the arrays in order; a null array counts as empty.
        /// </summary>
        public static byte[] Combine(params byte[][] arrays)
        {
            var result = new List<byte>();
            if (arrays != null)
                foreach (var array in arrays)
                    if (array != null) result.AddRange(array);
            return result.ToArray();
        }

        /// <summary>
        /// Copies the first length bytes.
        /// </summary>
        public static byte[] Extract(this byte[] data, int length)
        {
            return Extract(data, 0, length, false);
        }

        public static byte[] Extract(this byte[] data, int offset, int length)
        {
            return Extract(data, offset, length, false);
        }

        /// <summary>
        /// Copies length bytes from offset; reverse turns their order round (the other byte order).
        /// </summary>
        public static byte[] Extract(this byte[] data, int offset, int length, bool reverse)
        {
            var result = new byte[length];
            Buffer.BlockCopy(data, offset, result, 0, length);
            if (reverse) Array.Reverse(result);
            return result;
        }

        /// <summary>
        /// True when both arrays are null, or both have the same length and bytes.
        /// </summary>
        public static bool Identical(this byte[] first, byte[] second)
        {
            if (first == null || second == null) return first == second;
            return first.Length == second.Length && Identical(first, 0, second, 0, first.Length);
        }

        /// <summary>
        /// True when the first length bytes of both arrays are the same.
        /// </summary>
        public static bool Identical(this byte[] first, byte[] second, int length)
        {
            return Identical(first, 0, second, 0, length);
        }

        public static bool Identical(this byte[] first, byte[] second, uint length)
        {
            return Identical(first, 0, second, 0, (int)length);
        }

        public static bool Identical(this byte[] first, int firstOffset, byte[] second, int secondOffset, int length)
        {
            if (first == null || second == null || first.Length - firstOffset < length || second.Length - secondOffset < length) return false;
            for (int i = 0; i < length; i++)
                if (first[firstOffset + i] != second[secondOffset + i]) return false;
            return true;
        }

        /// <summary>
        /// Index of the first occurrence of pattern in data, or -1.
        /// </summary>
        public static int Search(this byte[] data, byte[] pattern)
        {
            return data == null ? -1 : Search(data, pattern, 0, data.Length);
        }

        /// <summary>
        /// Index of the first occurrence of pattern within the amount bytes from start, or -1.
        /// </summary>
        public static int Search(this byte[] data, byte[] pattern, int start, int amount)
        {
            if (data == null || pattern == null || pattern.Length == 0 || start < 0) return -1;
            int end = Math.Min(data.Length, start + amount) - pattern.Length;
            for (int i = start; i <= end; i++)
                if (Identical(data, i, pattern, 0, pattern.Length)) return i;
            return -1;
        }

        /// <summary>
        /// Cuts data at each separator, as string.Split does, empty pieces included; with
        /// includeSeparator each piece but the last keeps the separator that ended it.
        /// </summary>
        public static IEnumerable<byte[]> Split(this byte[] data, byte[] separator, bool includeSeparator)
        {
            int start = 0, index;
            while ((index = Search(data, separator, start, data.Length - start)) >= 0)
            {
                yield return Extract(data, start, index - start + (includeSeparator ? separator.Length : 0));
                start = index + separator.Length;
            }
            yield return Extract(data, start, data.Length - start);
        }

        /// <summary>
        /// Swaps the bytes of each pair (the 16-bit words' byte order); an odd last byte stays.
        /// </summary>
        public static byte[] SwapPairs(this byte[] data)
        {
            var result = (byte[])data.Clone();
            for (int i = 0; i + 1 < result.Length; i += 2)
            {
                result[i] = data[i + 1];
                result[i + 1] = data[i];
            }
            return result;
        }

        public static object ToStructure(this byte[] data, Type type)
        {
            return ToStructure(data, 0, type);
        }

        /// <summary>
        /// Reads the structure's marshalled layout from data at offset.
        /// </summary>
        public static object ToStructure(this byte[] data, int offset, Type type)
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure(handle.AddrOfPinnedObject() + offset, type);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Writes the structure's marshalled layout into a new array.
        /// </summary>
        public static byte[] FromStructure(object structure)
        {
            var result = new byte[Marshal.SizeOf(structure)];
            var handle = GCHandle.Alloc(result, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(structure, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// Reads hex text, with or without dashes between the bytes ("0A-FF", "0AFF"); null gives null.
        /// </summary>
        public static byte[] FromString(string text)
        {
            if (text == null) return null;
            text = text.Replace("-", string.Empty).Trim();
            var result = new byte[text.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            return result;
        }

        public static byte[] Parse(string text)
        {
            return FromString(text);
        }

        /// <summary>
        /// CRC-16 as Modbus computes it, by the project's own RtuSocket.CalculateCrc.
        /// </summary>
        public static ushort Crc16(this byte[] data, int offset, int length)
        {
            return IXTEREN.RtuSocket.CalculateCrc(data, offset, length);
        }

        public static ushort Crc16(this byte[] data)
        {
            return Crc16(data, 0, data.Length);
        }

        /// <summary>
        /// Number of bits set in all bytes.
        /// </summary>
        public static int CountBits(this byte[] data)
        {
            int result = 0;
            foreach (var value in data)
                for (int i = value; i != 0; i >>= 1) result += i & 1;
            return result;
        }

        /// <summary>
        /// Reads the stream from its current position to its end.
        /// </summary>
        public static byte[] FromStream(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static byte[] FromFile(string file)
        {
            return File.ReadAllBytes(file);
        }
    }
}
