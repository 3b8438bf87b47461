/*
 * Keeps a map from agent class to a delegate that builds an AgentConnection for it. Agents can
 * then turn themselves into live connections without knowing the connection classes. The static
 * constructor seeds the map and Register adds to it. CreateConnectionAsync looks up the delegate
 * by the compile-time agent type and invokes it.
 */
using System;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Otter.Extensibility.Agents;
using Privobex.Otter.Extensions.Agents.PowerShell;
using Privobex.Otter.Extensions.Agents.Ssh;
using Privobex.Otter.Extensions.Agents.Tcp;

namespace Privobex.Otter.Extensions.Agents
{
    public static class AgentConnectionFactory
    {
        /// <summary>
        /// Each value is a Func&lt;TAgent, CancellationToken, ValueTask&lt;AgentConnection&gt;&gt;
        /// for the same TAgent as its key, which is what makes the cast in CreateConnectionAsync
        /// succeed.
        /// </summary>
        private static ImmutableDictionary<Type, Delegate> connectionFactories = ImmutableDictionary<Type, Delegate>.Empty;

        /// <summary>
        /// The agent types with connection code: TCP through the agent service's client, SSH and
        /// PowerShell. PullTcpAgent has none, so it stays unregistered.
        /// </summary>
        static AgentConnectionFactory()
        {
            Register<TcpAgent>((agent, cancellationToken) => new ValueTask<AgentConnection>(new TcpAgentConnection(new Privobex.Agents.PrivobexAgentClient(agent.GetEndpoint()), agent.Simulated, agent.Isolated, agent.UserName, agent.Password)));
            Register<SshAgent>((agent, cancellationToken) => new ValueTask<AgentConnection>(new SshAgentConnection(agent)));
            Register<PowerShellAgent>((agent, cancellationToken) => new ValueTask<AgentConnection>(new PowerShellAgentConnection(agent)));
        }

        public static void Register<TAgent>(Func<TAgent, CancellationToken, ValueTask<AgentConnection>> factory)
            where TAgent : OtterAgent
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));
            // ImmutableDictionary.Add returns a new dictionary and throws ArgumentException if the
            // type already has an entry, so each agent type can be registered only once.
            connectionFactories = connectionFactories.Add(typeof(TAgent), factory);
        }

        public static ValueTask<AgentConnection> CreateConnectionAsync<TAgent>(TAgent agent, CancellationToken cancellationToken)
            where TAgent : OtterAgent
        {
            // The key is typeof(TAgent), the static type argument, not agent.GetType(). The shown
            // callers pass `this` from their own sealed class, so the two match.
            if (connectionFactories.TryGetValue(typeof(TAgent), out var factory))
            {
                return ((Func<TAgent, CancellationToken, ValueTask<AgentConnection>>)factory)(agent, cancellationToken);
            }

            throw new NotImplementedException("There is no agent connection factory registered for " + typeof(TAgent).FullName + ".");
        }
    }
}
