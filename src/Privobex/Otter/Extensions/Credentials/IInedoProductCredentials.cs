/*
 * Declares the host and secret API key that product credential types expose to callers.
 */
using System.Security;
using Inedo.Documentation;
using Privobex.Extensibility.Credentials;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.Credentials
{
    public interface IInedoProductCredentials
    {
        string Host { get; }
        SecureString ApiKey { get; }
    }
}
