using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;

namespace Privobex.Agents.Commands
{
    /// <summary>
    /// Runs the commands a client sends to the agent service: finds the <see cref="AgentCommand"/>
    /// class by its <see cref="AgentCommandAttribute"/> code, runs it and builds the response.
    /// </summary>
    public sealed class AgentCommandDispatcher
    {
        private readonly Dictionary<int, Type> commandTypes = new Dictionary<int, Type>();

        public AgentCommandDispatcher(Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (type.IsAbstract || !type.IsSubclassOf(typeof(AgentCommand)))
                        continue;

                    var attribute = (AgentCommandAttribute)Attribute.GetCustomAttribute(type, typeof(AgentCommandAttribute));
                    if (attribute != null)
                        this.commandTypes.Add(attribute.MessageTypeCode, type);
                }
            }
        }

        /// <summary>
        /// Runs the command in <paramref name="messageData"/> ([Request][id][data] or [Post][data]).
        /// Returns the response body [id][Response][response data] for a request, null for a post.
        /// </summary>
        public async Task<Stream> ExecuteCommandAsync(int messageTypeCode, Stream messageData)
        {
            if (!this.commandTypes.TryGetValue(messageTypeCode, out var commandType))
                throw new AgentConnectionException(AgentConnectionError.UnknownMessageTypeError, "Unknown agent command code: " + messageTypeCode);

            var command = (AgentCommand)Activator.CreateInstance(commandType, true);
            if (messageData.ReadByte() == (byte)MessageType.Request)
            {
                var id = new byte[16];
                if (messageData.Read(id, 0, 16) != 16)
                    throw new EndOfStreamException();

                command.Id = new Guid(id);
            }

            command.Deserialize(new OffsetStream(messageData, messageData.Position));
            var result = await command.ExecuteAsync().ConfigureAwait(false);
            if (command.Id == null)
                return null;

            var response = new MemoryStream();
            response.Write(command.Id.Value.ToByteArray(), 0, 16);
            response.WriteByte((byte)MessageType.Response);
            command.SerializeResponse(response, result);
            return response;
        }

        /// <summary>
        /// Writes the exception's message, then the exception itself (binary formatted) when it can
        /// be serialized; the client falls back to the message.
        /// </summary>
        public static void SerializeException(Exception exception, BinaryWriter writer)
        {
            writer.Write(exception.Message ?? string.Empty);
            writer.Flush();

            var buffer = new MemoryStream();
            try
            {
                new BinaryFormatter().Serialize(buffer, exception);
            }
            catch
            {
                return;
            }

            buffer.WriteTo(writer.BaseStream);
        }
    }
}
