// Replaces the SDK's operation bases and contexts (Privobex.Extensibility.Operations: Operation,
// ExecuteOperation, CollectOperation, RemoteCollectOperation<T>, IOperationExecutionContext,
// IOperationCollectionContext, IRemoteOperationExecutionContext, IOperationConfiguration,
// OperationStatus).
using System;
using System.Threading;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Inedo.Documentation;
using Inedo.ExecutionEngine;
using Inedo.Serialization;
using Privobex.Agents;
using Privobex.Extensibility.Agents;
using Privobex.Extensibility.Configurations;
using Privobex.Extensibility.VariableFunctions;

namespace Privobex.Extensibility.Operations
{
    /// <summary>What an operation runs against: its execution, server, agent and log.</summary>
    public interface IOperationExecutionContext : IVariableFunctionContext
    {
        int ExecutionId { get; }
        int? ServerId { get; }
        string ServerName { get; }
        Agent Agent { get; }
        CancellationToken CancellationToken { get; }
        ILogSink Log { get; }
        /// <summary>The value of a variable in scope, or null when it is not set.</summary>
        RuntimeValue? TryGetVariableValue(RuntimeVariableName name);
    }

    public interface IOperationCollectionContext : IOperationExecutionContext
    {
    }

    /// <summary>The context a remote collection runs with on the agent.</summary>
    public interface IRemoteOperationExecutionContext
    {
        CancellationToken CancellationToken { get; }
    }

    /// <summary>An operation's configured property values by name, as written in the script.</summary>
    public interface IOperationConfiguration
    {
        string this[string propertyName] { get; }
    }

    /// <summary>Progress of the operation that is running.</summary>
    [SlimSerializable]
    public sealed class OperationStatus
    {
        [SlimSerializable]
        public string Message { get; set; }
        [SlimSerializable]
        public int? PercentComplete { get; set; }
    }

    /// <summary>A step of a script; it logs to the execution that runs it.</summary>
    public abstract class Operation : ILogSink
    {
        /// <summary>Set by the engine before the operation runs.</summary>
        public ILogSink Logger { get; set; }

        void ILogSink.Log(IMessage message) => this.Logger?.Log(message);

        protected virtual ExtendedRichDescription GetDescription(IOperationConfiguration config) => new ExtendedRichDescription(new RichDescription(this.GetType().Name));
    }

    public abstract class ExecuteOperation : Operation
    {
        public abstract Task ExecuteAsync(IOperationExecutionContext context);
    }

    /// <summary>Collects a configuration from the server in context.</summary>
    public abstract class CollectOperation : Operation
    {
        public abstract Task<PersistedConfiguration> CollectConfigAsync(IOperationCollectionContext context);
    }

    /// <summary>
    /// Collects a configuration on the agent: the operation type is made there and its
    /// RemoteCollectConfigAsync runs through the agent's method executer.
    /// </summary>
    public abstract class RemoteCollectOperation<TConfig> : CollectOperation where TConfig : PersistedConfiguration
    {
        public override async Task<PersistedConfiguration> CollectConfigAsync(IOperationCollectionContext context)
        {
            var executer = await context.Agent.GetServiceAsync<IRemoteMethodExecuter>().ConfigureAwait(false);
            if (executer == null)
                throw new NotSupportedException("The agent for this server cannot run methods remotely.");

            return await executer.InvokeFuncAsync<string, TConfig>(CollectOnAgent, this.GetType().AssemblyQualifiedName).ConfigureAwait(false);
        }

        protected abstract Task<TConfig> RemoteCollectConfigAsync(IRemoteOperationExecutionContext context);

        private static TConfig CollectOnAgent(string operationType)
        {
            var operation = (RemoteCollectOperation<TConfig>)Activator.CreateInstance(Type.GetType(operationType, true));
            return operation.RemoteCollectConfigAsync(new RemoteContext()).GetAwaiter().GetResult();
        }

        private sealed class RemoteContext : IRemoteOperationExecutionContext
        {
            public CancellationToken CancellationToken => CancellationToken.None;
        }
    }
}
