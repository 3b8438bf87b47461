/*
 * Holds a persisted host and API key for another Otter installation and exposes both through the
 * product credentials interface.
 */
using System.ComponentModel;
using System.Security;
using Inedo.Documentation;
using Privobex.Extensibility;
using Privobex.Extensibility.Credentials;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.Credentials
{
    /// <summary>
    /// Credentials that represent a connection to the API in another installation of Otter.
    /// </summary>
    [ScriptAlias("Otter")]
    [DisplayName("Otter")]
    [Description("Credentials that represent a connection to the API in another installation of Otter.")]
    public sealed class OtterCredentials : ResourceCredentials, IInedoProductCredentials
    {
        [Persistent]
        [DisplayName("Otter hostname")]
        public string Host { get; set; }

        /// <summary>
        /// Unlike Host, this property is marked for encrypted persistence and is held as a
        /// SecureString.
        /// </summary>
        [Persistent(Encrypted = true)]
        [DisplayName("API key")]
        public SecureString ApiKey { get; set; }

        public override RichDescription GetDescription()
        {
            // The description is built from the host alone, so the API key never appears in it.
            return new RichDescription(this.Host);
        }
    }
}
