using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using Inedo.Diagnostics;
using System.Text;

namespace Privobex.Agents
{
    /// <summary>
    /// Represents a job implementation that can be executed remotely.
    /// </summary>
    public abstract class RemoteJob : IDisposable, ILogger
    {
        /// <summary>
        /// Occurs when a log message is forwarded from the job to this client.
        /// </summary>
        public event EventHandler<LogMessageEventArgs> MessageLogged;

        /// <summary>
        /// Set by the client. While it is null, Log and Post do nothing, so a job that is not
        /// attached sends nothing.
        /// </summary>
        internal Action<byte[]> PostData { get; set; }
        internal Guid? JobId { get; set; }
        internal PrivobexAgentClient Agent { get; set; }

        /// <summary>
        /// Executes the job remotely.
        /// </summary>
        public abstract Task<object> ExecuteAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Cancels the job request.
        /// </summary>
        public void Cancel()
        {
            // Cancel does nothing until a job id has been assigned and an agent is attached.
            if (this.JobId != null)
                this.Agent?.CancelJob(this.JobId.Value);
        }
        /// <summary>
        /// Serializes job data to the specified stream.
        /// </summary>
        public abstract void Serialize(Stream stream);
        /// <summary>
        /// Deserializes job data from the specified stream.
        /// </summary>
        public abstract void Deserialize(Stream stream);
        /// <summary>
        /// Serializes job responses to a stream.
        /// </summary>
        public abstract void SerializeResponse(Stream stream, object result);
        /// <summary>
        /// Deserializes job responses from a stream.
        /// </summary>
        public abstract object DeserializeResponse(Stream stream);
        /// <summary>
        /// Implements the Dispose pattern.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Sends a log message to the other side of this job.
        /// </summary>
        public void Log(MessageLevel logLevel, string message)
        {
            // Log frame layout: byte 0 is the tag 0, byte 1 is the level, and the rest is UTF-8
            // text with no BOM. "hi" becomes 4 bytes.
            if (this.PostData != null)
            {
                byte[] encodedMessage = new UTF8Encoding(false).GetBytes(message);
                byte[] buffer = new byte[encodedMessage.Length + 2];
                buffer[0] = 0;
                // The level is truncated to one byte, so only values 0 to 255 survive the round
                // trip.
                buffer[1] = (byte)logLevel;
                Buffer.BlockCopy(encodedMessage, 0, buffer, 2, encodedMessage.Length);

                this.PostData(buffer);
            }
        }
        /// <summary>
        /// Sends data to the other side of this job.
        /// </summary>
        protected void Post(byte[] data)
        {
            if (this.PostData != null)
            {
                // Data frame layout: the tag 1 followed by the payload, so a 10-byte payload posts
                // 11 bytes.
                byte[] buffer = new byte[data.Length + 1];
                buffer[0] = 1;
                Buffer.BlockCopy(data, 0, buffer, 1, data.Length);
                this.PostData(buffer);
            }
        }
        /// <summary>
        /// Called when data is received from the other side of this job.
        /// </summary>
        protected virtual void DataReceived(byte[] data) { }

        /// <summary>
        /// Reads the frames built by Log and Post. Sizes come from data.Length, so the stream must
        /// be positioned at 0 and report its length. Any tag other than 0 is treated as data.
        /// </summary>
        internal void NotifyDataReceived(Stream data)
        {
            if (data.ReadByte() == 0)
            {
                var level = (MessageLevel)data.ReadByte();

                // The message length excludes the tag and level bytes. A frame shorter than 2
                // bytes gives a negative size and throws.
                byte[] messageData = new byte[data.Length - 2];
                data.Read(messageData, 0, messageData.Length);

                var message = Encoding.UTF8.GetString(messageData);
                this.OnMessageLogged(new LogMessageEventArgs(level, message));
            }
            else
            {
                byte[] messageData = new byte[data.Length - 1];
                data.Read(messageData, 0, messageData.Length);
                this.DataReceived(messageData);
            }
        }

        private void OnMessageLogged(LogMessageEventArgs e)
        {
            var handler = this.MessageLogged;
            if (handler != null)
                handler(this, e);
        }
    }
}
