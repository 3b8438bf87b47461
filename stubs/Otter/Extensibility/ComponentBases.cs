// Stand-in for the SDK's persisted component bases that Factory builds from database rows
// (Privobex.Extensibility.Agents.Agent, Privobex.Extensibility.Credentials.ResourceCredentials);
// with the members their implementations need.
namespace Privobex.Extensibility.Agents
{
    /// <summary>A server's connection to run operations through.</summary>
    public abstract partial class Agent
    {
    }
}

namespace Privobex.Extensibility.Credentials
{
    /// <summary>Stored credentials for a resource.</summary>
    public abstract partial class ResourceCredentials
    {
    }
}
