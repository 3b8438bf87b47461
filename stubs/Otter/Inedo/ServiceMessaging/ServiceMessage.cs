// Replaces the SDK's service messaging base types (Inedo.ServiceMessaging: ServiceMessage, EncryptionKey).
using System;
using System.Security.Cryptography;

namespace Inedo.ServiceMessaging
{
    /// <summary>
    /// Base of the messages sent to the product's service.
    /// </summary>
    [Serializable]
    public abstract class ServiceMessage
    {
    }

    /// <summary>
    /// The symmetric key that secures service messages; its text form is 64 hex digits.
    /// </summary>
    public sealed class EncryptionKey
    {
        private readonly byte[] key;

        private EncryptionKey(byte[] key) => this.key = key;

        public static EncryptionKey Generate()
        {
            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return new EncryptionKey(bytes);
        }

        public static EncryptionKey Parse(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                throw new ArgumentNullException(nameof(s));
            var bytes = Privobex.AH.ParseHex(s.Trim());
            if (bytes.Length != 32)
                throw new FormatException("An encryption key has 64 hex digits.");
            return new EncryptionKey(bytes);
        }

        public override string ToString() => BitConverter.ToString(this.key).Replace("-", string.Empty);
    }
}
