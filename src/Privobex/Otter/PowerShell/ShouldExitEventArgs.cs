using System;
using System.Management.Automation;
using Privobex.Agents;
using Privobex.IO;

namespace Privobex.Otter.PowerShell
{
    /// <summary>
    /// Event data that carries the exit code for a should-exit signal.
    /// </summary>
    internal sealed class ShouldExitEventArgs : EventArgs
    {
        public ShouldExitEventArgs(int exitCode)
        {
            this.ExitCode = exitCode;
        }
        public int ExitCode { get; }
    }
}
