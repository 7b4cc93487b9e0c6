/*
 * Encrypts and decrypts text with AES-128 in ECB mode without padding, one 16-byte block at a
 * time. The static helpers take the MD5 hash of a password as the key. They split UTF-8 text into
 * zero-filled 16-byte blocks, encrypt each block with one Aes16 instance and join the results as
 * Base64. Decryption reverses these steps and trims trailing zero characters.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Selvinex.Common
{
    public class Aes16
    {
        public const byte DATA_LENGTH = 16;

        private readonly AesManaged aes = new();

        /// <summary>
        /// The key must be exactly 16 bytes; any other length throws ArgumentOutOfRangeException
        /// before the cipher is configured.
        /// </summary>
        public Aes16(byte[] key)
        {
            if (key.Length == 16)
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = Bytes.Extract(key, 16);
            }
            else
                throw new ArgumentOutOfRangeException();
        }

        public byte[] Encrypt(byte[] data)
        {
            byte[] temp;

            // Each call creates and disposes its own transform, so calls share no block state;
            // input of any length other than 16 throws.
            if (data.Length == DATA_LENGTH)
                using (var encryptor = aes.CreateEncryptor())
                    temp = encryptor.TransformFinalBlock(data, 0, data.Length);
            else
                throw new ArgumentOutOfRangeException();

            return temp;
        }

        public byte[] Decrypt(byte[] data)
        {
            byte[] temp;

            if (data.Length == DATA_LENGTH)
                using (var decryptor = aes.CreateDecryptor())
                    temp = decryptor.TransformFinalBlock(data, 0, data.Length);
            else
                throw new ArgumentOutOfRangeException();

            return temp;
        }

        public static byte[] CreateKey(byte[] input)
        {
            // MD5 output is 16 bytes, the length the constructor demands.
            return MD5.Create().ComputeHash(input);
        }

        public static byte[] CreateKey(string input)
        {
            return CreateKey(Encoding.UTF8.GetBytes(input));
        }

        public static string EncryptToBase64(string s, string password)
        {
            var outputs = new List<byte>();
            var aes = new Aes16(CreateKey(password));
            var bytes = Encoding.UTF8.GetBytes(s);
            var length = bytes.Length;

            // The do-while runs at least once, so an empty string still yields one encrypted block
            // of zeros (24 Base64 characters); a 20-byte input gives a full block plus 4 bytes and
            // 12 zeros, 32 bytes in all.
            do
            {
                var block = new byte[DATA_LENGTH];
                var size = Math.Min(length, block.Length);

                Buffer.BlockCopy(bytes, bytes.Length - length, block, 0, size);

                outputs.AddRange(aes.Encrypt(block));

                length -= size;
            }
            while (length > 0);

            return Convert.ToBase64String(outputs.ToArray());
        }

        public static string DecryptFromBase64(string s, string password)
        {
            var outputs = new List<byte>();
            var aes = new Aes16(CreateKey(password));
            var bytes = Convert.FromBase64String(s);
            var length = bytes.Length;

            do
            {
                var block = new byte[DATA_LENGTH];
                var size = Math.Min(length, block.Length);

                Buffer.BlockCopy(bytes, bytes.Length - length, block, 0, size);

                outputs.AddRange(aes.Decrypt(block));

                length -= size;
            }
            while (length > 0);

            // Trimming removes the zero fill of the last block, and also any NUL characters that
            // ended the original text.
            return Encoding.UTF8.GetString(outputs.ToArray()).TrimEnd('\0');
        }
    }
}
