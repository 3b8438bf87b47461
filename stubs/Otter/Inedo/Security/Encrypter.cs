// Replaces the SDK's symmetric encrypter (Inedo.Security.Encrypter) used for persisted secrets.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Inedo.Security
{
    /// <summary>
    /// AES (CBC, PKCS7) with the configured key. With no fixed IV, each message gets a random IV
    /// written in front of the cipher text.
    /// </summary>
    public sealed class Encrypter
    {
        private readonly byte[] iv;
        private readonly byte[] key;

        public Encrypter(byte[] iv, byte[] key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (key.Length != 16 && key.Length != 24 && key.Length != 32)
                throw new ArgumentException("The key must be 16, 24 or 32 bytes long.", nameof(key));
            if (iv != null && iv.Length != 16)
                throw new ArgumentException("The IV must be 16 bytes long.", nameof(iv));
            this.iv = iv;
            this.key = key;
        }

        /// <summary>
        /// The encrypter for persisted secrets; null when no key is configured.
        /// </summary>
        public static Encrypter Default { get; set; }

        public byte[] Encrypt(byte[] data)
        {
            using var aes = Aes.Create();
            aes.Key = this.key;
            aes.IV = this.iv ?? aes.IV;
            using var output = new MemoryStream();
            if (this.iv == null)
                output.Write(aes.IV, 0, aes.IV.Length);
            using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                crypto.Write(data, 0, data.Length);
            return output.ToArray();
        }

        public byte[] Decrypt(byte[] data)
        {
            using var aes = Aes.Create();
            aes.Key = this.key;
            int offset = 0;
            if (this.iv == null)
            {
                var storedIv = new byte[16];
                Array.Copy(data, storedIv, 16);
                aes.IV = storedIv;
                offset = 16;
            }
            else
            {
                aes.IV = this.iv;
            }
            using var decryptor = aes.CreateDecryptor();
            return decryptor.TransformFinalBlock(data, offset, data.Length - offset);
        }
    }
}
