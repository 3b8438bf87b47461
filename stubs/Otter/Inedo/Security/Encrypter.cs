// Replaces the SDK's symmetric encrypter (Inedo.Security.Encrypter) used for persisted secrets.
using System;
using Privobex.Agents;

namespace Inedo.Security
{
    /// <summary>
    /// AES (CBC, PKCS7) with the configured key: each message gets a random IV written in front of
    /// the cipher text, as agent frames do.
    /// </summary>
    public sealed class Encrypter
    {
        private readonly byte[] key;

        public Encrypter(byte[] iv, byte[] key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (key.Length != 16 && key.Length != 24 && key.Length != 32)
                throw new ArgumentException("The key must be 16, 24 or 32 bytes long.", nameof(key));
            if (iv != null)
                throw new NotSupportedException("A fixed IV is not supported; each message gets a random one.");
            this.key = key;
        }

        /// <summary>
        /// The encrypter for persisted secrets; null when no key is configured.
        /// </summary>
        public static Encrypter Default { get; set; }

        public byte[] Encrypt(byte[] data) => AgentFrame.Encrypt(this.key, data);

        public byte[] Decrypt(byte[] data) => AgentFrame.Decrypt(this.key, data);
    }
}
