using System;
using Inedo.ServiceMessaging;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Evaluates whether or not any routinely running executions need to be started.
    /// </summary>
    [Serializable]
    public sealed class RoutineConfigurationTimedExecuterMessage : ServiceMessage
    {
        /// <summary>
        /// All three ids are nullable and stored as given; no combination is checked here.
        /// </summary>
        public RoutineConfigurationTimedExecuterMessage(int? serverId, int? serverRoleId, int? environmentId)
        {
            this.ServerId = serverId;
            this.ServerRoleId = serverRoleId;
            this.EnvironmentId = environmentId;
        }

        /// <summary>
        /// Get-only, so values are fixed once constructed.
        /// </summary>
        public int? ServerId { get; }
        public int? ServerRoleId { get; }
        public int? EnvironmentId { get; }
    }
}
