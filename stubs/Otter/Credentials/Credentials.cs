// Replaces the SDK's credential model (Privobex.Extensibility.Credentials: ResourceCredentials
// lookup, UsernamePasswordCredentials, PrivateKeyCredentials, SecureCredentials, CredentialName,
// CredentialResolutionContext; SDK.GetCredentials); credentials come from the host's InedoSdkConfig.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Inedo.Documentation;
using Inedo.Serialization;
using Privobex.Extensibility;
using Privobex.Extensibility.Credentials;
using Inedo.Configuration;

namespace Privobex.Extensibility.Credentials
{
    /// <summary>A credential name, optionally qualified by its type: Type::Name.</summary>
    public sealed class CredentialName
    {
        public CredentialName(string typeName, string name)
        {
            this.TypeName = string.IsNullOrEmpty(typeName) ? null : typeName;
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string TypeName { get; }
        public string Name { get; }
        public string FullName => this.TypeName == null ? this.Name : this.TypeName + "::" + this.Name;

        /// <summary>Null when the text is empty or has an empty part.</summary>
        public static CredentialName TryParse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;

            int index = text.IndexOf("::", StringComparison.Ordinal);
            if (index < 0)
                return new CredentialName(null, text);

            var typeName = text.Substring(0, index);
            var name = text.Substring(index + 2);
            if (typeName.Length == 0 || name.Length == 0 || name.Contains("::"))
                return null;

            return new CredentialName(typeName, name);
        }

        public override string ToString() => this.FullName;
    }

    /// <summary>The project and environment credentials are looked up for.</summary>
    public sealed class CredentialResolutionContext
    {
        public CredentialResolutionContext(int? projectId, int? environmentId)
        {
            this.ProjectId = projectId;
            this.EnvironmentId = environmentId;
        }

        public int? ProjectId { get; }
        public int? EnvironmentId { get; }
    }

    public abstract partial class ResourceCredentials : SecureCredentials
    {

        /// <summary>
        /// The stored credential of the type and name: the one for the environment in context, else
        /// (when inheriting) the one for no environment; null when there is none.
        /// </summary>
        public static SecureCredentials TryCreate(string typeName, string name, int? environmentId, int? projectId, bool inheritFromParent)
        {
            var matches = SDK.GetCredentials(new CredentialResolutionContext(projectId, null))
                .Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
                .Where(c => typeName == null || string.Equals(c.TypeName, typeName, StringComparison.OrdinalIgnoreCase))
                .ToList();

            var match = matches.FirstOrDefault(c => environmentId != null && c.EnvironmentId == environmentId)
                ?? (inheritFromParent || environmentId == null ? matches.FirstOrDefault(c => c.EnvironmentId == null) : null);

            return match == null ? null : Persistence.DeserializeFromPersistedObjectXml<SecureCredentials>(match.Xml, true);
        }
    }

    /// <summary>A user name and password.</summary>
    [ScriptAlias("UsernamePassword")]
    public sealed class UsernamePasswordCredentials : ResourceCredentials
    {
        [Persistent]
        public string UserName { get; set; }
        [Persistent(Encrypted = true)]
        public SecureString Password { get; set; }

        public override RichDescription GetDescription() => new RichDescription(this.UserName);
    }

    /// <summary>A user name and private key, with an optional passphrase.</summary>
    [ScriptAlias("PrivateKey")]
    public sealed class PrivateKeyCredentials : ResourceCredentials
    {
        [Persistent]
        public string UserName { get; set; }
        [Persistent(Encrypted = true)]
        public byte[] PrivateKey { get; set; }
        [Persistent(Encrypted = true)]
        public SecureString Passphrase { get; set; }

        public override RichDescription GetDescription() => new RichDescription(this.UserName);
    }

    /// <summary>Stored credentials of any kind (ResourceCredentials are the older kind).</summary>
    public abstract class SecureCredentials
    {
        public abstract RichDescription GetDescription();

        /// <summary>The stored credential named Name or Type::Name, or null.</summary>
        public static SecureCredentials TryCreate(string name, CredentialResolutionContext context)
        {
            var parsed = CredentialName.TryParse(name);
            if (parsed == null)
                return null;

            return ResourceCredentials.TryCreate(parsed.TypeName, parsed.Name, context?.EnvironmentId, context?.ProjectId, true);
        }
    }
}

namespace Privobex.Extensions.Credentials
{
    /// <summary>A user name and password (secure credentials).</summary>
    [ScriptAlias("UsernamePasswordSecure")]
    public sealed class UsernamePasswordCredentials : SecureCredentials
    {
        [Persistent]
        public string UserName { get; set; }
        [Persistent(Encrypted = true)]
        public SecureString Password { get; set; }

        public override RichDescription GetDescription() => new RichDescription(this.UserName);
    }
}

namespace Privobex.Extensibility
{
    public static partial class SDK
    {
        /// <summary>The host's credentials usable in the context: those for its environment and those for none.</summary>
        public static IEnumerable<Privobex.SDK.CredentialsInfo> GetCredentials(CredentialResolutionContext context)
        {
            var config = InedoSdkConfig.Current ?? throw new InvalidOperationException("The SDK configuration has not been initialized.");
            return config.GetCredentials()
                .Where(c => c.EnvironmentId == null || context?.EnvironmentId == null || c.EnvironmentId == context.EnvironmentId)
                .ToList();
        }
    }
}
