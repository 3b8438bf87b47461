using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Inedo.Diagnostics;
using Inedo.ExecutionEngine.Executer;
using Inedo.Serialization;
using Privobex.Extensibility.Credentials;
using Privobex.Otter.Data;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterAgents
{
    /// <summary>Messages an execution logged.</summary>
    internal sealed class ListLog : ILogSink
    {
        /// <summary>
        /// ConcurrentQueue lets messages be enqueued from several threads while a test reads them.
        /// </summary>
        public ConcurrentQueue<IMessage> Messages { get; } = new ConcurrentQueue<IMessage>();
        public void Log(IMessage message) => this.Messages.Enqueue(message);
        public IEnumerable<string> Errors => this.Messages.Where(m => m.Level == MessageLevel.Error).Select(m => m.Message);
    }

    /// <summary>A general execution's context: an execution row and its top log scope in the database.</summary>
    internal sealed class GeneralExecutionTestContext : Privobex.Otter.GeneralExecutions.IGeneralExecutionContext, IDisposable
    {
        public GeneralExecutionTestContext(string name)
        {
            this.ExecutionId = DB.Executions_CreateExecution("G", DateTime.UtcNow, "A", name).Value;
            this.Log = Privobex.Otter.Execution.ScopedExecutionLog.Create(this.ExecutionId, name);
        }

        public int ExecutionId { get; }
        public System.Threading.CancellationToken CancellationToken => System.Threading.CancellationToken.None;
        public Privobex.Otter.Execution.ScopedExecutionLog Log { get; }
        /// <summary>
        /// Disposing closes the log; the properties below still work afterwards because they query
        /// the database.
        /// </summary>
        public void Dispose() => this.Log.Dispose();

        /// <summary>
        /// Scope names are stored as UTF-8 bytes.
        /// </summary>
        public string[] ScopeNames => DB.Executions_GetExecutionLogScopes(this.ExecutionId).Select(s => PrivobexLib.UTF8Encoding.GetString(s.Scope_Name)).ToArray();
        /// <summary>
        /// Messages from every scope of the execution, scope by scope.
        /// </summary>
        public string[] Messages => DB.Executions_GetExecutionLogScopes(this.ExecutionId)
            .SelectMany(s => DB.Executions_GetLogEntries(this.ExecutionId, s.Scope_Sequence, null, true))
            .Select(e => PrivobexLib.UTF8Encoding.GetString(e.LogEntry_Text)).ToArray();
    }

    internal static class OtterAgentsData
    {
        private static int nextExecutionId = new Random().Next(100000, 900000);

        public static StandInExecutionContext NewContext(ListLog log = null) => new StandInExecutionContext(System.Threading.Interlocked.Increment(ref nextExecutionId), log ?? new ListLog());

        public static SecureString Secure(string text)
        {
            var s = new SecureString();
            foreach (var c in text)
                s.AppendChar(c);
            return s;
        }

        /// <summary>Stores user name/password credentials as the UsernamePassword type.</summary>
        public static string StoreCredentials(string userName, string password, bool allowFunctionAccess)
        {
            Privobex.Otter.OtterSdkConfig.Initialize();
            var name = Unique("cred");
            // A null password stays null, so the credential is stored with no password at all.
            var xml = Persistence.SerializeToPersistedObjectXml(new UsernamePasswordCredentials { UserName = userName, Password = password == null ? null : Secure(password) });
            // allowFunctionAccess decides whether functions may read encrypted properties such as
            // Password.
            DB.Credentials_CreateOrUpdateCredential(name, null, "UsernamePassword", xml, allowFunctionAccess);
            return name;
        }
    }
}
