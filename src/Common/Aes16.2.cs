/*
 * Wraps AES-128 in ECB mode without padding, so each call transforms exactly one 16-byte block
 * under a key fixed at construction. Encrypt and Decrypt check the block length and create a new
 * transform per call from the shared AesManaged object. The static helpers take the MD5 hash of a
 * password's UTF-8 bytes as the 16-byte key and cut a UTF-8 string into zero-filled blocks. They
 * pass the joined cipher bytes as Base64, and decryption strips trailing NUL characters.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Selvinex.Common 
{
    public class Aes16 
    {
        #region CONSTANTS

        /// <summary>
        /// Both the key and every data block must be exactly this many bytes, that is 128 bits.
        /// </summary>
        public const byte DATA_LENGTH = 16;

        #endregion

        AesManaged aes = new AesManaged();

        public Aes16(byte[] key)
        {
            if (key.Length != DATA_LENGTH)
            {
                throw new ArgumentOutOfRangeException();
            }
            // With ECB and no padding, each call returns exactly 16 bytes, so callers must split
            // and pad longer data themselves.
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            aes.Key = Bytes.Extract(key, DATA_LENGTH);
        }

        public byte[] Encrypt(byte[] data)
        {
            byte[] result;
            if (data.Length != DATA_LENGTH)
            {
                throw new ArgumentOutOfRangeException();
            }
            using (var transform = aes.CreateEncryptor())
            {
                result = transform.TransformFinalBlock(data, 0, data.Length);
            }
            return result;
        }

        public byte[] Decrypt(byte[] data)
        {
            byte[] result;
            if (data.Length != DATA_LENGTH)
            {
                throw new ArgumentOutOfRangeException();
            }
            using (var transform = aes.CreateDecryptor())
            {
                result = transform.TransformFinalBlock(data, 0, data.Length);
            }
            return result;
        }

        public static byte[] CreateKey(byte[] input)
        {
            return MD5.Create().ComputeHash(input);
        }

        public static byte[] CreateKey(string input)
        {
            return CreateKey(Encoding.UTF8.GetBytes(input));
        }

        public static string EncryptToBase64(string s, string password)
        {
            List<byte> collection = new List<byte>();
            Aes16 crypto = new Aes16(CreateKey(password));
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            int count = bytes.Length;
            // The do-while runs at least once, so an empty string still yields one all-zero block.
            // For 20 bytes, the first pass copies 16 and count drops to 4. The second pass copies
            // 4 into a block whose last 12 bytes stay zero, giving 32 cipher bytes.
            do
            {
                byte[] data = new byte[16];
                int num2 = Math.Min(count, data.Length);
                Buffer.BlockCopy(bytes, bytes.Length - count, data, 0, num2);
                collection.AddRange(crypto.Encrypt(data));
                count -= num2;
            }
            while (count > 0);
            return Convert.ToBase64String(collection.ToArray());
        }

        public static string DecryptFromBase64(string s, string password)
        {
            List<byte> collection = new List<byte>();
            Aes16 crypto = new Aes16(CreateKey(password));
            byte[] buffer = Convert.FromBase64String(s);
            int count = buffer.Length;
            do
            {
                byte[] data = new byte[16];
                int num2 = Math.Min(count, data.Length);
                Buffer.BlockCopy(buffer, buffer.Length - count, data, 0, num2);
                collection.AddRange(crypto.Decrypt(data));
                count -= num2;
            }
            while (count > 0);
            return Encoding.UTF8.GetString(collection.ToArray()).TrimEnd(new[] { '\0' });
        }
    }
}
