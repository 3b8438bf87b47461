/*
 * Service message carrying an optional server id, server role id and environment id; any of the
 * three may be null.
 */
using Inedo.ServiceMessaging;
using Inedo.Serialization;

namespace Privobex.Otter.Messaging
{
    public sealed class TriggerRoutineConfigurationRunnerMessage : ServiceMessage
    {
        public TriggerRoutineConfigurationRunnerMessage()
        {
        }
        /// <summary>
        /// Each id is stored exactly as given, nulls included, in the serialized properties below.
        /// </summary>
        public TriggerRoutineConfigurationRunnerMessage(int? serverId, int? serverRoleId, int? environmentId)
        {
            this.ServerId = serverId;
            this.ServerRoleId = serverRoleId;
            this.EnvironmentId = environmentId;
        }

        [SlimSerializable]
        public int? ServerId { get; set; }
        [SlimSerializable]
        public int? ServerRoleId { get; set; }
        [SlimSerializable]
        public int? EnvironmentId { get; set; }
    }
}
