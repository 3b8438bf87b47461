/*
 * Reports a failed server release; its message names the server and the reason.
 */
using System;

namespace Privobex.Otter.Execution.ResourcePools
{
    public sealed class ServerReleaseException : Exception
    {
        public ServerReleaseException(string serverName, string reason)
            : base("Server '" + serverName + "' release failed: " + reason)
        {
        }
    }
}
