/*
 * Placeholder for a server without a configured agent: asking it for a service through
 * GetAgentServiceInternal throws an ExecutionFailureException instead of returning null.
 */
using System;
using Inedo.Documentation;
using Inedo.ExecutionEngine.Executer;
using Privobex.Otter.Extensibility.Agents;

namespace Privobex.Otter.Extensions.Agents
{
    public sealed class NullAgent : OtterAgent
    {
        public override RichDescription GetDescription() => new RichDescription("no agent");
        protected override object GetAgentServiceInternal(Type service) => throw new ExecutionFailureException("An agent for this server has not been configured.");
    }
}
