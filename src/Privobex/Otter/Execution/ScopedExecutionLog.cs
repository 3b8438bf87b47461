using System;
using Inedo.Diagnostics;
using Privobex.Otter.Data;
using Privobex.Otter.ManualExecutions;

namespace Privobex.Otter.Execution
{
    /// <summary>
    /// The log of a general or manual execution: one scope of it in the database, written through
    /// <see cref="ManualExecutionLogScope"/>. Disposing it completes the scope.
    /// </summary>
    public sealed class ScopedExecutionLog : ILogSink, IDisposable
    {
        private readonly ManualExecutionLogScope scope;

        public ScopedExecutionLog(ManualExecutionLogScope scope) => this.scope = scope ?? throw new ArgumentNullException(nameof(scope));

        /// <summary>
        /// Opens the top scope of an execution's log.
        /// </summary>
        public static ScopedExecutionLog Create(int executionId, string name)
        {
            var sequence = DB.Executions_CreateLogScope(executionId, PrivobexLib.UTF8Encoding.GetBytes(name ?? string.Empty), null, DateTime.UtcNow).Value;
            return new ScopedExecutionLog(new ManualExecutionLogScope(executionId, sequence));
        }

        public void Log(IMessage message) => this.scope.Log(message);
        public ScopedExecutionLog CreateChildScope(string name) => new ScopedExecutionLog(this.scope.CreateChildScope(name));
        public void Dispose() => ((IDisposable)this.scope).Dispose();
    }
}
