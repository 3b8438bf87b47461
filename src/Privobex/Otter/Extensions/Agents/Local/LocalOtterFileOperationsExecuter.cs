/*
 * Gives local agents their base working directory from the server's execution configuration.
 */
using System;
using Privobex.Agents;
using Privobex.IO;

namespace Privobex.Otter.Extensions.Agents.Local
{
    internal sealed class LocalOtterFileOperationsExecuter : LocalFileOperationsExecuter
    {
        public override string GetBaseWorkingDirectory()
        {
            // An empty or relative configured path throws an error rather than falling back to a
            // default.
            if (string.IsNullOrEmpty(OtterConfig.Execution.DefaultWorkingDirectory) || !PathEx.IsPathRooted(OtterConfig.Execution.DefaultWorkingDirectory))
                throw new InvalidOperationException("The Execution.DefaultWorkingDirectory configuration value is not set to an absolute path.");

            return OtterConfig.Execution.DefaultWorkingDirectory;
        }
    }
}
