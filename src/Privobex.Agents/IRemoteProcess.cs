using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// A process that runs on some machine: here, on an agent or over SSH.
    /// </summary>
    public interface IRemoteProcess : IDisposable
    {
        event EventHandler<ProcessDataReceivedEventArgs> OutputDataReceived;
        event EventHandler<ProcessDataReceivedEventArgs> ErrorDataReceived;
        event EventHandler Exited;

        /// <summary>
        /// The exit code once the process has exited; null before.
        /// </summary>
        int? ExitCode { get; }

        void Start();
        /// <summary>
        /// Waits for the process to exit; cancelling stops the wait, not the process.
        /// </summary>
        Task WaitAsync(CancellationToken cancellationToken);
        void Wait(CancellationToken cancellationToken);
        /// <summary>
        /// Kills the process.
        /// </summary>
        void Terminate();
    }

    /// <summary>
    /// Starts processes on a machine and reads its environment.
    /// </summary>
    public interface IRemoteProcessExecuter
    {
        IRemoteProcess CreateProcess(RemoteProcessStartInfo startInfo);
        Task<string> GetEnvironmentVariableValueAsync(string name);
    }

    /// <summary>
    /// What to run for an <see cref="IRemoteProcess"/>.
    /// </summary>
    [Serializable]
    public sealed class RemoteProcessStartInfo
    {
        public string FileName { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        /// <summary>
        /// When set, standard output goes to this file (on the machine running the process)
        /// instead of the output events.
        /// </summary>
        public string OutputFileName { get; set; }
        public bool RedirectStandardInput { get; set; }
        public IDictionary<string, string> EnvironmentVariables { get; } = new Dictionary<string, string>();
    }
}
