/*
 * Runs the agent's TCP endpoint. It accepts clients and gives each a session id through a
 * handshake. It then reads their messages and either runs them as agent commands or forwards them
 * to the hosted process for their agent type. Replies, and posts from commands and hosted
 * processes, go into a per-session outgoing queue whose sender looks up the live connection at
 * send time. A queue left non-empty at disconnect is kept and flushed when the client reconnects
 * under the same session id. Locking on the clients dictionary guards session registration,
 * removal and lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents.Commands;
using Privobex.Agents.Hosting;

namespace Privobex.Agents.Service
{
    internal sealed class PrivobexAgentServer : IDisposable
    {
        private TcpListener tcpListener;
        /// <summary>
        /// Live connections keyed by session id; every access locks this dictionary itself.
        /// </summary>
        private Dictionary<int, ClientConnection> clients = new Dictionary<int, ClientConnection>();
        private Dictionary<int, HostedProcess> hostedProcesses = new Dictionary<int, HostedProcess>();
        /// <summary>
        /// Outlives connections: an entry is dropped at disconnect only when empty, so undelivered
        /// messages wait for a reconnect.
        /// </summary>
        private ConcurrentDictionary<int, OutgoingMessageQueue> outgoingMessagesBySession = new ConcurrentDictionary<int, OutgoingMessageQueue>();

        /// <summary>
        /// Built on first use from the assembly holding UpdateAgentCommand; PublicationOnly lets
        /// racing threads each build one, but only the first published instance is kept.
        /// </summary>
        private static readonly Lazy<AgentCommandDispatcher> CommandDispatcher = new Lazy<AgentCommandDispatcher>(
            () => new AgentCommandDispatcher(
                new[]
                {
                    typeof(UpdateAgentCommand).Assembly
                }
            ),
            LazyThreadSafetyMode.PublicationOnly
        );

        public PrivobexAgentServer(IPAddress address, int port)
        {
            this.tcpListener = new TcpListener(address, port);

            // Replies from hosted processes arrive through this singleton event and are routed by
            // session id into the outgoing queues.
            HostedProcessManager.Instance.ResponseReceived += this.HostedProcess_ResponseReceived;
        }

        public bool IsStarted { get; private set; }

        public async Task WaitForConnectionsAsync()
        {
            if (this.IsStarted)
                throw new InvalidOperationException("Already started.");

            this.IsStarted = true;
            while (this.IsStarted)
            {
                ClientConnection channel = null;
                try
                {
                    this.tcpListener.Start();
                    channel = await this.AcceptConnectionAsync();
                    // The client proposes a session id; GetSessionId decides whether it may resume
                    // it.
                    int requestedSessionId = await channel.ReceiveHandshake();
                    int sessionId;
                    // Holding the lock while subscribing and adding means a disconnect raised
                    // meanwhile waits, then finds the channel registered.
                    lock (this.clients)
                    {
                        channel.Disconnected += this.Channel_Disconnected;

                        sessionId = GetSessionId(requestedSessionId);
                        this.clients.Add(sessionId, channel);
                    }
                    await channel.SendHandshakeResponse(sessionId);
                    // Not awaited, so the loop goes straight back to accepting while this client
                    // is read in the background.
                    ProcessIncomingMessagesAsync(sessionId, channel);
                }
                catch (OperationCanceledException)
                {
                    this.IsStarted = false;
                    break;
                }
                catch
                {
                    if (channel != null)
                    {
                        // a single client failed while connecting; drop it and keep accepting
                        this.Channel_Disconnected(channel, EventArgs.Empty);
                        continue;
                    }

                    // With no channel, the accept itself failed, so the server stops and the error
                    // goes to the caller.
                    this.IsStarted = false;
                    throw;
                }
            }
        }

        private async void ProcessIncomingMessagesAsync(int sessionId, ClientConnection channel)
        {
            // Yields so the accept loop resumes at once instead of running this method's start
            // synchronously.
            await Task.Yield();

            OutgoingMessageQueue messageQueue;
            // On a resumed session, messages queued while the client was away go out first.
            if (this.outgoingMessagesBySession.TryGetValue(sessionId, out messageQueue))
            {
                messageQueue.Flush();
            }

            while (channel.IsConnected)
            {
                var message = await channel.ReadMessageAsync();
                if (message == null)
                    return;

                // Not awaited: a long command (a job) must not hold up the messages that reach it
                // while it runs (its data, its cancellation).
                var processing = this.ProcessReceivedMessageInternal(sessionId, channel, message);
            }
        }

        private async Task ProcessReceivedMessageInternal(int sessionId, ClientConnection channel, AgentMessage message)
        {
            Stream responseStream = null;
            bool updated = false;
            try
            {
                if (message.AgentType == AgentType.Privobex)
                {
                    // Points command posts at this session's queue before the command runs, so
                    // anything it posts mid-run reaches this client.
                    AgentCommandSession.Post = (code, data) => this.PostMessage(sessionId, new OutgoingMessage(code, data));
                    responseStream = await CommandDispatcher.Value.ExecuteCommandAsync(message.MessageTypeCode, message.MessageData);
                    updated = message.MessageTypeCode == UpdateAgentCommand.MessageTypeCode;
                }
                else
                {
                    // Other agent types go to the hosted process for that type, tagged with the
                    // session id so its reply can be routed back.
                    await HostedProcessManager.Instance.GetVirtualHost(message.AgentType).SendMessageAsync(sessionId, message);
                }
            }
            catch (Exception ex)
            {
                // Rewinds the payload to read its header: a message-type byte, then for requests a
                // 16-byte message id. A failure on a non-request message produces no answer.
                message.MessageData.Position = 0;
                if (message.MessageData.ReadByte() == (byte)MessageType.Request)
                {
                    byte[] messageId = new byte[16];
                    message.MessageData.Read(messageId, 0, 16);

                    // The error answer keeps the same 16-byte id, then the ResponseWithError
                    // marker, then the serialized exception.
                    responseStream = new MemoryStream(200);
                    var writer = new BinaryWriter(responseStream, new UTF8Encoding(false));
                    writer.Write(messageId);
                    writer.Write((byte)MessageType.ResponseWithError);
                    AgentCommandDispatcher.SerializeException(ex, writer);
                }
            }

            if (responseStream != null)
            {
                responseStream.Position = 0;
                var answer = new OutgoingMessage((byte)AgentType.Privobex, responseStream);
                // An ordinary answer is queued without waiting. An update's answer is awaited so
                // the restart follows its delivery. ContinueWith returns the fault instead of
                // throwing, so a failed send still lets the restart run.
                if (!updated)
                    this.PostMessage(sessionId, answer);
                else
                    await this.outgoingMessagesBySession.GetOrAdd(sessionId, this.CreateMessageQueue).PostMessageAsync(answer).ContinueWith(t => t.Exception);
            }

            // An update's files run from a restart, once its answer is out.
            if (updated)
                AgentService.Instance.Restart();
        }

        public void Dispose()
        {
            try
            {
                // Stopping the listener cancels the pending accept, which ends
                // WaitForConnectionsAsync.
                this.tcpListener.Stop();
            }
            catch
            {
            }

            ClientConnection[] clients;
            OutgoingMessageQueue[] queues;

            // Snapshots and clears both collections under the lock, then disposes them outside it,
            // ignoring each failure so one bad connection or queue cannot stop the rest.
            lock (this.clients)
            {
                clients = this.clients.Values.ToArray();
                this.clients.Clear();

                queues = this.outgoingMessagesBySession.Values.ToArray();
                this.outgoingMessagesBySession.Clear();
            }

            foreach (var c in clients)
            {
                try
                {
                    c.Dispose();
                }
                catch
                {
                }
            }

            foreach(var q in queues)
            {
                try
                {
                    q.Dispose();
                }
                catch
                {
                }
            }
        }

        private void Channel_Disconnected(object sender, EventArgs e)
        {
            var channel = (ClientConnection)sender;

            int? sessionId = null;
            lock (this.clients)
            {
                channel.Disconnected -= this.Channel_Disconnected;

                // Sessions are found by channel reference. A channel that never got registered, as
                // in a failed handshake, leaves sessionId null, so only the channel itself is
                // disposed.
                foreach(var item in this.clients)
                {
                    if (item.Value == channel)
                    {
                        this.clients.Remove(item.Key);
                        sessionId = item.Key;
                        break;
                    }
                }

                if (sessionId != null)
                {
                    OutgoingMessageQueue queue;
                    if (this.outgoingMessagesBySession.TryGetValue(sessionId.Value, out queue)
                        && queue.IsEmpty   // if the queue is not empty, then the client reconnection hasn't happened yet
                    )
                    {
                        // no reconnection, so clean it up
                        try
                        {
                            queue.Dispose();
                        }
                        catch
                        {
                        }

                        this.outgoingMessagesBySession.TryRemove(sessionId.Value, out queue);
                    }

                    // Hosted processes hear of every session end, even when the queue is kept for
                    // a reconnect.
                    HostedProcessManager.Instance.SessionDisconnected(sessionId.Value);
                }
            }

            try
            {
                channel.Dispose();
            }
            catch
            {
            }
        }

        private int GetSessionId(int requestedId)
        {
            // Called under the clients lock. A requested id is reused only when no client holds it
            // and its queue still exists. For example, a client dropped with two unsent messages
            // reconnects asking for its old id and gets it back. Otherwise a random 32-bit id is
            // drawn until no connected client has it.
            if (!this.clients.ContainsKey(requestedId) && this.outgoingMessagesBySession.ContainsKey(requestedId))
                return requestedId;

            using (var rng = RandomNumberGenerator.Create())
            {
                var data = new byte[4];
                int id;
                do
                {
                    rng.GetBytes(data);
                    id = BitConverter.ToInt32(data, 0);
                } while (this.clients.ContainsKey(id));

                return id;
            }
        }

        private void PostMessage(int sessionId, OutgoingMessage message)
        {
            // Creates the session's queue on first use, so commands can post before any queue
            // exists.
            var queue = this.outgoingMessagesBySession.GetOrAdd(sessionId, CreateMessageQueue);
            queue.PostMessage(message);
        }

        private OutgoingMessageQueue CreateMessageQueue(int sessionId)
        {
            // The sender looks up the connection at send time rather than capturing one, so the
            // same queue keeps working after a reconnect.
            return new OutgoingMessageQueue(
                m => this.SendMessageAsync(sessionId, m)
            );
        }

        private Task SendMessageAsync(int sessionId, OutgoingMessage message)
        {
            ClientConnection connection;
            lock (this.clients)
            {
                // Throws when the session currently has no connection.
                if (!this.clients.TryGetValue(sessionId, out connection))
                    throw new Exception();
            }

            return connection.SendMessageAsync(message.MessageTypeCode, message.MessageData);
        }

        /// <summary>
        /// Wraps the Begin/End accept pair in a task that HandleEndAcceptTcpClient completes.
        /// </summary>
        private Task<ClientConnection> AcceptConnectionAsync()
        {
            var tcs = new TaskCompletionSource<ClientConnection>();
            this.tcpListener.BeginAcceptTcpClient(this.HandleEndAcceptTcpClient, tcs);
            return tcs.Task;
        }

        private void HandleEndAcceptTcpClient(IAsyncResult result)
        {
            var tcs = (TaskCompletionSource<ClientConnection>)result.AsyncState;
            try
            {
                var client = this.tcpListener.EndAcceptTcpClient(result);
                var stream = client.GetStream();
                var connection = new ClientConnection(stream);
                tcs.TrySetResult(connection);
            }
            catch (ObjectDisposedException)
            {
                // A stopped listener surfaces here as ObjectDisposedException; cancelling turns it
                // into the OperationCanceledException the accept loop ends on.
                tcs.TrySetCanceled();
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        }

        private void HostedProcess_ResponseReceived(object sender, CommandResponseEventArgs e)
        {
            // Forwards a hosted process reply under that process's agent type and the reply's
            // message id.
            this.PostMessage(e.SessionId, new OutgoingMessage(e.Process.AgentType, e.MessageId, e.Data));
        }
    }
}
