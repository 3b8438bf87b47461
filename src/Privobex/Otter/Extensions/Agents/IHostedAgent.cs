/*
 * Gives a hosted agent an instance ID and a way to get its endpoint.
 */
using Privobex.Agents;

namespace Privobex.Otter.Extensions.Agents
{
    public interface IHostedAgent
    {
        string InstanceId { get; }
        AgentEndpoint GetEndpoint();
    }
}
