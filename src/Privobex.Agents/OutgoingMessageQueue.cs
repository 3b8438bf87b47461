using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// Sends messages one at a time, in order. A message whose send fails stays at the head of the
    /// queue (with those behind it) until the next post or <see cref="Flush"/>.
    /// </summary>
    public sealed class OutgoingMessageQueue : IDisposable
    {
        private readonly Func<OutgoingMessage, Task> send;
        private readonly Queue<Entry> queue = new Queue<Entry>();
        private bool sending;
        private bool disposed;

        public OutgoingMessageQueue(Func<OutgoingMessage, Task> send)
        {
            this.send = send ?? throw new ArgumentNullException(nameof(send));
        }

        public bool IsEmpty
        {
            get
            {
                lock (this.queue)
                {
                    return this.queue.Count == 0;
                }
            }
        }

        public void PostMessage(OutgoingMessage message)
        {
            // A failed send is kept in the queue; nobody waits on this task.
            this.PostMessageAsync(message).ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }
        /// <summary>
        /// Queues the message; the task completes when it is sent and fails if its send fails.
        /// </summary>
        public Task PostMessageAsync(OutgoingMessage message)
        {
            var entry = new Entry(message);
            lock (this.queue)
            {
                if (this.disposed)
                    throw new ObjectDisposedException(nameof(OutgoingMessageQueue));

                this.queue.Enqueue(entry);
            }

            this.Flush();
            return entry.Completion.Task;
        }
        /// <summary>
        /// Sends the queued messages, if no send is under way.
        /// </summary>
        public void Flush()
        {
            lock (this.queue)
            {
                if (this.sending || this.disposed || this.queue.Count == 0)
                    return;

                this.sending = true;
            }

            this.SendQueuedAsync();
        }

        public void Dispose()
        {
            Entry[] pending;
            lock (this.queue)
            {
                this.disposed = true;
                pending = this.queue.ToArray();
                this.queue.Clear();
            }

            foreach (var entry in pending)
                entry.Completion.TrySetException(new ObjectDisposedException(nameof(OutgoingMessageQueue)));
        }

        private async void SendQueuedAsync()
        {
            while (true)
            {
                Entry entry;
                lock (this.queue)
                {
                    if (this.disposed || this.queue.Count == 0)
                    {
                        this.sending = false;
                        return;
                    }

                    entry = this.queue.Peek();
                }

                try
                {
                    if (entry.Message.MessageData.CanSeek)
                        entry.Message.MessageData.Position = 0;

                    await this.send(entry.Message).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    lock (this.queue)
                    {
                        this.sending = false;
                    }

                    entry.Completion.TrySetException(ex);
                    return;
                }

                lock (this.queue)
                {
                    if (this.queue.Count > 0 && this.queue.Peek() == entry)
                        this.queue.Dequeue();
                }

                entry.Completion.TrySetResult(null);
            }
        }

        private sealed class Entry
        {
            public Entry(OutgoingMessage message) => this.Message = message;

            public OutgoingMessage Message { get; }
            public TaskCompletionSource<object> Completion { get; } = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
    }
}
