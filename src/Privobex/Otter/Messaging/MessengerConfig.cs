using Privobex.Otter.Data;
using Inedo.ServiceMessaging;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Provides access to message encryption configuration.
    /// </summary>
    public static class MessengerConfig
    {
        /// <summary>
        /// Gets the current encryption key from the database,
        /// generating a new one if it does not exist.
        /// </summary>
        /// <returns>Key to use for message communication.</returns>
        public static EncryptionKey GetKey()
        {
            // A new key is generated on every call, but it is used only if none is stored yet;
            // otherwise the stored value wins. All callers therefore share the one persisted key.
            var newKey = EncryptionKey.Generate();
            var keyString = DB.Configuration_GetOrAddValue("Service.MessengerEncryptionKey", newKey.ToString());

            return EncryptionKey.Parse(keyString);
        }
    }
}
