using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.Agents.Commands
{
    /// <summary>
    /// Runs a <see cref="RemoteJob"/> on the agent. While it runs, what the job logs or posts goes
    /// to the client as data messages for this request, and <see cref="JobDataCommand"/> and
    /// <see cref="CancelJobCommand"/> reach it by <see cref="JobId"/>; the answer is the job's result.
    /// </summary>
    [AgentCommand(107)]
    public sealed class ExecuteJobCommand : AgentCommand<object>
    {
        private static readonly ConcurrentDictionary<Guid, RunningJob> RunningJobs = new ConcurrentDictionary<Guid, RunningJob>();

        public Guid JobId { get; set; }
        public RemoteJob Job { get; set; }

        public override void Serialize(Stream stream)
        {
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(this.JobId.ToByteArray());
            writer.Write(this.Job.GetType().AssemblyQualifiedName);
            this.Job.Serialize(stream);
        }
        public override void Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            this.JobId = new Guid(reader.ReadBytes(16));
            var jobType = Type.GetType(reader.ReadString(), true);
            if (!typeof(RemoteJob).IsAssignableFrom(jobType))
                throw new InvalidDataException(jobType.FullName + " is not a remote job.");

            this.Job = (RemoteJob)Activator.CreateInstance(jobType, true);
            this.Job.Deserialize(stream);
        }
        public override async Task<object> ExecuteAsync()
        {
            var post = AgentCommandSession.Post;
            var requestId = this.Id;
            if (post != null && requestId != null)
            {
                this.Job.PostData =
                    data =>
                    {
                        var message = new MemoryStream(data.Length + 16);
                        message.Write(requestId.Value.ToByteArray(), 0, 16);
                        message.Write(data, 0, data.Length);
                        message.Position = 0;
                        post(1, message);
                    };
            }

            using (var running = new RunningJob(this.Job))
            {
                if (!RunningJobs.TryAdd(this.JobId, running))
                    throw new InvalidOperationException("A job with this id is already running.");

                try
                {
                    return await this.Job.ExecuteAsync(running.Cancellation.Token).ConfigureAwait(false);
                }
                finally
                {
                    RunningJobs.TryRemove(this.JobId, out _);
                }
            }
        }
        public override void SerializeResponse(Stream stream, object response) => this.Job.SerializeResponse(stream, response);
        public override object DeserializeResponse(Stream stream) => this.Job.DeserializeResponse(stream);

        internal static void Cancel(Guid jobId)
        {
            if (RunningJobs.TryGetValue(jobId, out var running))
                running.Cancellation.Cancel();
        }
        internal static void DataReceived(Guid jobId, byte[] data)
        {
            if (RunningJobs.TryGetValue(jobId, out var running))
                running.Job.NotifyDataReceived(new MemoryStream(data, false));
        }

        private sealed class RunningJob : IDisposable
        {
            public RunningJob(RemoteJob job) => this.Job = job;

            public RemoteJob Job { get; }
            public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

            public void Dispose() => this.Cancellation.Dispose();
        }
    }

    /// <summary>
    /// Cancels a running job (posted: no answer).
    /// </summary>
    [AgentCommand(108)]
    public sealed class CancelJobCommand : AgentCommand
    {
        public Guid JobId { get; set; }

        public override void Serialize(Stream stream) => stream.Write(this.JobId.ToByteArray(), 0, 16);
        public override void Deserialize(Stream stream) => this.JobId = new Guid(new BinaryReader(stream).ReadBytes(16));
        public override Task<object> ExecuteAsync()
        {
            ExecuteJobCommand.Cancel(this.JobId);
            return Task.FromResult<object>(null);
        }
    }

    /// <summary>
    /// Hands data (a log line or a post, as <see cref="RemoteJob"/> frames it) to a running job
    /// (posted: no answer).
    /// </summary>
    [AgentCommand(109)]
    public sealed class JobDataCommand : AgentCommand
    {
        public Guid JobId { get; set; }
        public byte[] Data { get; set; }

        public override void Serialize(Stream stream)
        {
            stream.Write(this.JobId.ToByteArray(), 0, 16);
            stream.Write(this.Data, 0, this.Data.Length);
        }
        public override void Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream);
            this.JobId = new Guid(reader.ReadBytes(16));
            this.Data = reader.ReadBytes((int)(stream.Length - stream.Position));
        }
        public override Task<object> ExecuteAsync()
        {
            ExecuteJobCommand.DataReceived(this.JobId, this.Data);
            return Task.FromResult<object>(null);
        }
    }

    /// <summary>
    /// On the agent, while a command runs: sends a message (code, body) to the client that sent
    /// the command. Set by the agent server around each command; null elsewhere.
    /// </summary>
    public static class AgentCommandSession
    {
        private static readonly AsyncLocal<Action<int, Stream>> post = new AsyncLocal<Action<int, Stream>>();

        public static Action<int, Stream> Post
        {
            get => post.Value;
            set => post.Value = value;
        }
    }
}
