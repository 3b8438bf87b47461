/*
 * Client side of a TCP link to an agent. ConnectAsync opens the socket, sends the handshake and
 * starts a background loop that reads replies. Each command is serialized to memory, tagged with
 * the code from its AgentCommandAttribute and handed to an outgoing queue that writes to the
 * channel. Requests that await a reply get a fresh Guid and an entry in pendingRequests, which the
 * loop completes when the matching reply arrives. A dropped connection stores its exception, tears
 * down channel and queue, and fails every pending request. Later sends then throw that stored
 * exception.
 */
namespace Privobex.Agents
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Threading.Tasks;
    using Inedo.Serialization;

    [Undisclosed]
    public abstract class PrivobexAgentClientBase : IDisposable
    {
        private ServerConnection channel;
        private OutgoingMessageQueue outgoingMessageQueue;
        /// <summary>
        /// Once set, every later send or post rethrows it. Nothing in this class clears it.
        /// </summary>
        private Exception droppedConnectionException;
        private bool disposed;

        /// <summary>
        /// Keyed by the Guid placed on each request. Entries leave when a reply is handled, when
        /// the awaiting send finishes, or all at once on a dropped connection.
        /// </summary>
        private ConcurrentDictionary<Guid, PendingRequestMessage> pendingRequests = new ConcurrentDictionary<Guid, PendingRequestMessage>();

        internal PrivobexAgentClientBase(AgentType agentType, AgentEndpoint endpoint)
        {
            if (endpoint == null)
                throw new ArgumentNullException(nameof(endpoint));

            this.AgentType = agentType;
            this.Endpoint = endpoint;

            // The queue calls back into SendOutgoingMessageAsync, which writes to channel, so
            // sending needs the channel that ConnectAsync sets.
            this.outgoingMessageQueue = new OutgoingMessageQueue(this.SendOutgoingMessageAsync);
        }

        public bool IsConnected { get; private set; }
        public AgentType AgentType { get; }
        public AgentEndpoint Endpoint { get; }
        public Version MetaServerVersion => this.channel?.ServerVersion;

        public async Task ConnectAsync()
        {
            if (this.IsConnected)
                return;

            // The TCP connection is made once and reused by later calls.
            if (this.channel == null)
                this.channel = await this.ConnectAsync2();

            if (this.channel.IsConnected)
                return;

            await this.channel.SendHandshakeAsync(this.Endpoint);

            // Set before the loop starts, because the loop runs only while IsConnected is true.
            this.IsConnected = true;

            // Not awaited. The loop runs in the background for the life of the connection and
            // reports failures through HandleDroppedConnection.
            this.ProcessIncomingMessagesAsync();
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !this.disposed)
            {
                // Each teardown step swallows its own errors, so a failing queue still lets the
                // channel close.
                try
                {
                    this.outgoingMessageQueue.Dispose();
                }
                catch
                {
                }

                try
                {
                    this.channel?.Dispose();
                }
                catch
                {
                }

                this.disposed = true;
            }
        }

        internal Task ExecuteCommandAsync(AgentCommand command)
        {
            // The reply value is discarded, but the task still waits for the agent's reply or
            // error.
            return this.SendMessageAsync(command, this.AgentType);
        }
        internal async Task<TResponse> ExecuteCommandAsync<TResponse>(AgentCommand<TResponse> command)
        {
            var response = await this.SendMessageAsync(command, this.AgentType);
            return (TResponse)response;
        }
        /// <summary>
        /// Lets a command be routed to an agent type other than this client's own.
        /// </summary>
        internal async Task<TResponse> ExecuteCommandAsync<TResponse>(AgentCommand<TResponse> command, AgentType agentType)
        {
            var response = await this.SendMessageAsync(command, agentType);
            return (TResponse)response;
        }
        /// <summary>
        /// Fire and forget. No id is assigned and nothing is added to pendingRequests, so the
        /// returned task reflects only the queued send, never an agent reply.
        /// </summary>
        internal Task PostCommandAsync(AgentCommand command)
        {
            if (this.droppedConnectionException != null)
                throw this.droppedConnectionException;

            var messageData = new MemoryStream();
            try
            {
                command.SerializeInternal(messageData);
            }
            catch (Exception ex)
            {
                var error = new AgentConnectionException(AgentConnectionError.MessageSerializationError, ex);

                // If the command already carries an id with a pending entry, that request fails
                // with the raw error while the caller gets the wrapped one.
                if (command.Id != null)
                    this.pendingRequests.GetValueOrDefault(command.Id.Value)?.CompletionSource?.TrySetException(ex);

                throw error;
            }
            messageData.Position = 0;

            // Every command type must carry AgentCommandAttribute. Its code is sent with the
            // message.
            var messageTypeCode = ((AgentCommandAttribute)Attribute.GetCustomAttribute(command.GetType(), typeof(AgentCommandAttribute))).MessageTypeCode;

            var queuedMessage = new OutgoingMessage(this.AgentType, messageTypeCode, messageData);

            return this.outgoingMessageQueue.PostMessageAsync(queuedMessage);
        }

        private async Task<object> SendMessageAsync(AgentCommand command, AgentType agentType)
        {
            if (this.droppedConnectionException != null)
                throw this.droppedConnectionException;

            var id = Guid.NewGuid();

            // The id is set before serializing so the command carries it when serialized, and the
            // reply is matched against it.
            command.Id = id;

            var pending = new PendingRequestMessage(id, command);

            var messageData = new MemoryStream();
            command.SerializeInternal(messageData);
            messageData.Position = 0;

            var messageTypeCode = ((AgentCommandAttribute)Attribute.GetCustomAttribute(command.GetType(), typeof(AgentCommandAttribute))).MessageTypeCode;

            var queuedMessage = new OutgoingMessage(agentType, messageTypeCode, messageData);

            // Registered before posting so a reply that arrives quickly still finds its entry.
            this.pendingRequests.TryAdd(id, pending);

            try
            {
                await this.outgoingMessageQueue.PostMessageAsync(queuedMessage);
            }
            catch
            {
                // If the send itself fails, no reply can come, so the entry is dropped and the
                // error rethrown.
                PendingRequestMessage temp;
                this.pendingRequests.TryRemove(id, out temp);

                throw;
            }

            try
            {
                return await pending.CompletionSource.Task;
            }
            finally
            {
                // Removal also runs after success, fault or cancellation. The reply handler may
                // already have removed the entry, which TryRemove tolerates.
                PendingRequestMessage temp;
                this.pendingRequests.TryRemove(id, out temp);
            }
        }

        private Task<ServerConnection> ConnectAsync2()
        {
            var client = new TcpClient();
            // The TcpClient rides along as the completion source's state, so the callback recovers
            // both objects from the single AsyncState.
            var completion = new TaskCompletionSource<ServerConnection>(client);
            client.BeginConnect(this.Endpoint.HostName, this.Endpoint.Port, this.HandleEndConnect, completion);
            return completion.Task;
        }
        private void HandleEndConnect(IAsyncResult result)
        {
            var completion = (TaskCompletionSource<ServerConnection>)result.AsyncState;
            var client = (TcpClient)completion.Task.AsyncState;
            try
            {
                client.EndConnect(result);
                completion.TrySetResult(new ServerConnection(client.GetStream()));
            }
            catch (Exception ex)
            {
                // A failed connect disposes the socket, ignoring any error from that, before
                // faulting the task.
                try
                {
                    ((IDisposable)client).Dispose();
                }
                catch
                {
                }

                completion.TrySetException(ex);
            }
        }

        private void ProcessReceivedMessageInternal(int messageTypeCode, Stream messageData)
        {
            // Code 0 is a final reply: a 16-byte request id, one byte saying response or error,
            // then the payload.
            if (messageTypeCode == 0)
            {
                var id = new byte[16];
                messageData.Read(id, 0, 16);
                var requestId = new Guid(id);

                PendingRequestMessage pending;
                // A reply whose id has no pending entry is ignored without reading further.
                if (this.pendingRequests.TryGetValue(requestId, out pending))
                {
                    try
                    {
                        if (messageData.ReadByte() == (byte)MessageType.Response)
                        {
                            var commandWithResponse = pending.RequestCommand as IAgentCommandWithResponse;
                            object response = null;
                            if (commandWithResponse != null)
                            {
                                try
                                {
                                    // OffsetStream begins at the current position, so the
                                    // command's deserializer sees only the payload after the id
                                    // and type byte.
                                    response = commandWithResponse.DeserializeResponse(new OffsetStream(messageData, messageData.Position));
                                    pending.CompletionSource.QueueTrySetResult(response);
                                }
                                catch (Exception ex)
                                {
                                    pending.CompletionSource.QueueTrySetException(new AgentConnectionException(AgentConnectionError.MessageSerializationError, ex));
                                }
                            }
                            else
                            {
                                // Commands without a typed response complete with null.
                                pending.CompletionSource?.QueueTrySetResult(null);
                            }
                        }
                        else
                        {
                            var exception = DeserializeException(messageData);
                            // A cancellation reported by the agent cancels the caller's task
                            // instead of faulting it.
                            if (exception is OperationCanceledException)
                                pending.CompletionSource.QueueTrySetCanceled();
                            else
                                pending.CompletionSource.QueueTrySetException(exception);
                        }
                    }
                    finally
                    {
                        this.pendingRequests.TryRemove(requestId, out pending);
                    }
                }
            }
            else if (messageTypeCode == 1)
            {
                // Code 1 carries intermediate data for a request still running. The entry stays
                // registered, and errors from the data handler are ignored.
                var id = new byte[16];
                messageData.Read(id, 0, 16);
                var requestId = new Guid(id);

                PendingRequestMessage pending;
                if (this.pendingRequests.TryGetValue(requestId, out pending))
                {
                    try
                    {
                        if (pending.RequestCommand.ProcessData != null)
                        {
                            pending.RequestCommand.ProcessData(new OffsetStream(messageData, messageData.Position));
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // Any other code escapes to the receive loop, which treats it as a dropped
                // connection.
                throw new AgentConnectionException(AgentConnectionError.UnknownMessageTypeError);
            }
        }

        private static Exception DeserializeException(Stream stream)
        {
            // The message text comes first as a fallback. If the binder rejects a type or the
            // payload cannot be read, an InvalidOperationException with that text is returned
            // instead.
            string message = new BinaryReader(stream, Encoding.UTF8).ReadString();
            var formatter = new BinaryFormatter { Binder = new ExceptionOnlyBinder() };
            try
            {
                return (Exception)formatter.Deserialize(stream);
            }
            catch
            {
                return new InvalidOperationException(message);
            }
        }

        private async void ProcessIncomingMessagesAsync()
        {
            await Task.Yield();

            while (this.IsConnected)
            {
                AgentMessage message;
                try
                {
                    // A null message means the stream ended.
                    message = await this.channel.ReadMessageAsync();
                    if (message == null)
                    {
                        this.HandleDroppedConnection(new AgentConnectionException(AgentConnectionError.ConnectionDropped, "The connection was dropped."));
                        break;
                    }
                }
                catch (ObjectDisposedException)
                {
                    // The channel was disposed on this side, so the loop stops without recording a
                    // dropped connection.
                    break;
                }
                catch (Exception ex)
                {
                    this.HandleDroppedConnection(new AgentConnectionException(AgentConnectionError.ConnectionDropped, ex.Message, ex));
                    break;
                }

                try
                {
                    this.ProcessReceivedMessageInternal(message.MessageTypeCode, message.MessageData);
                }
                catch (Exception ex)
                {
                    // A malformed message or an unknown code ends the loop the same way a socket
                    // error does.
                    this.HandleDroppedConnection(ex);
                    break;
                }
            }
        }
        private Task SendOutgoingMessageAsync(OutgoingMessage message)
        {
            return this.channel.SendMessageAsync(message.AgentType, message.MessageTypeCode, message.MessageData);
        }
        private void HandleDroppedConnection(Exception exception)
        {
            // Stored first so new sends fail with it before they can register a request that would
            // never be answered.
            this.droppedConnectionException = exception;

            try
            {
                this.channel.Dispose();
            }
            catch
            {
            }

            try
            {
                this.outgoingMessageQueue.Dispose();
            }
            catch
            {
            }

            // Every waiting request fails with the same exception rather than waiting forever.
            foreach (var pending in this.pendingRequests.Values)
            {
                pending.CompletionSource?.TrySetException(exception);
            }

            this.pendingRequests.Clear();
        }

        /// <summary>
        /// Binds exceptions, primitives and strings from the framework's own assemblies only, so a
        /// message names no other assembly to load.
        /// </summary>
        private sealed class ExceptionOnlyBinder : SerializationBinder
        {
            private static readonly Assembly[] FrameworkAssemblies = { typeof(Exception).Assembly, typeof(System.ComponentModel.Win32Exception).Assembly };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Assemblies are matched by simple name, so the version and key named in the
                // message don't matter.
                var assembly = Array.Find(FrameworkAssemblies, a => a.GetName().Name == new AssemblyName(assemblyName).Name);
                var type = assembly?.GetType(typeName, false);
                // Only exception types, primitives and strings pass. Anything else stops
                // deserialization.
                if (type != null && (typeof(Exception).IsAssignableFrom(type) || type.IsPrimitive || type == typeof(string)))
                    return type;

                throw new SerializationException("Type is not allowed: " + typeName);
            }
        }

        /// <summary>
        /// Pairs a request command with the completion source its send awaits. The untyped result
        /// is cast later by ExecuteCommandAsync.
        /// </summary>
        private sealed class PendingRequestMessage
        {
            public PendingRequestMessage(Guid id, AgentCommand command)
            {
                this.Id = id;
                this.RequestCommand = command;
            }

            public Guid Id { get; }
            public AgentCommand RequestCommand { get; }

            public TaskCompletionSource<object> CompletionSource { get; } = new TaskCompletionSource<object>();
        }
    }
}
