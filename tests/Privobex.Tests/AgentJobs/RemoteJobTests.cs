using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Privobex.Agents;
using Xunit;

namespace Privobex.Tests.AgentJobs
{
    /// <summary>
    /// A job run on the agent: it logs, posts data to the client, waits for the client's answer
    /// and returns it; cancelled, it ends with the cancellation.
    /// </summary>
    public sealed class EchoJob : RemoteJob
    {
        /// <summary>
        /// answer completes on the first data from the client; clientLog completes on the first
        /// message the client logs. TrySetResult keeps only the first of each.
        /// </summary>
        private readonly TaskCompletionSource<string> answer = new TaskCompletionSource<string>();
        private readonly TaskCompletionSource<string> clientLog = new TaskCompletionSource<string>();

        public string Greeting { get; set; }
        /// <summary>
        /// On the client: the answer to what the agent posts (null: none).
        /// </summary>
        public Func<string, string> Reply { get; set; }
        public List<string> Received { get; } = new List<string>();

        public override async Task<object> ExecuteAsync(CancellationToken cancellationToken)
        {
            // Added on the agent, this handler gets what the client logs (Reply logs one), and
            // that text ends up in the result.
            this.MessageLogged += (s, e) => this.clientLog.TrySetResult(e.Level + " " + e.Message);
            this.Log(MessageLevel.Warning, "started with " + this.Greeting);
            this.Post(Encoding.UTF8.GetBytes("question"));
            // Cancelling cancels answer, so the await throws and the job ends cancelled.
            using (cancellationToken.Register(() => this.answer.TrySetCanceled()))
                return "answer: " + await this.answer.Task + "; " + await this.clientLog.Task;
        }

        /// <summary>
        /// Runs on both sides. On the client it records "question" and may reply; on the agent the
        /// reply becomes the answer.
        /// </summary>
        protected override void DataReceived(byte[] data)
        {
            var text = Encoding.UTF8.GetString(data);
            lock (this.Received)
                this.Received.Add(text);

            var reply = this.Reply?.Invoke(text);
            if (reply != null)
                this.Post(Encoding.UTF8.GetBytes(reply));

            this.answer.TrySetResult(text);
        }

        /// <summary>
        /// Only Greeting crosses to the agent; Reply and Received stay on the client, so Reply is
        /// null there.
        /// </summary>
        public override void Serialize(Stream stream) => new BinaryWriter(stream).Write(this.Greeting);
        public override void Deserialize(Stream stream) => this.Greeting = new BinaryReader(stream).ReadString();
        public override void SerializeResponse(Stream stream, object result) => new BinaryWriter(stream).Write((string)result);
        public override object DeserializeResponse(Stream stream) => new BinaryReader(stream).ReadString();
    }

    [Collection("Agent jobs")]
    public sealed class RemoteJobTests
    {
        private readonly AgentFixture fixture;

        public RemoteJobTests(AgentFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task LogAndDataTravelBothWays()
        {
            var job = new EchoJob { Greeting = "hi" };
            var logged = new List<LogMessageEventArgs>();
            job.MessageLogged += (s, e) => logged.Add(e);
            job.Reply =
                text =>
                {
                    job.Log(MessageLevel.Error, "logged by the client");
                    return "re: " + text;
                };

            var run = this.fixture.Client.ExecuteJobAsync(job);
            await AgentFixture.Within(run);
            var result = await run;

            Assert.Equal("answer: re: question; Error logged by the client", result);
            // The Error logged by the client went to the agent (it shows in the result), not to
            // this handler.
            var log = Assert.Single(logged);
            Assert.Equal(MessageLevel.Warning, log.Level);
            Assert.Equal("started with hi", log.Message);
            Assert.Equal(new[] { "question" }, job.Received);
        }

        [Fact]
        public async Task CancelEndsTheJobOnTheAgent()
        {
            var job = new EchoJob { Greeting = "wait" };
            var asked = new TaskCompletionSource<bool>();
            // Returning null posts no reply, so the agent keeps waiting on answer until cancelled.
            job.Reply = text => { asked.TrySetResult(true); return null; };
            var cancel = new CancellationTokenSource();

            // The blocking form: the cancellation comes back wrapped.
            var run = Task.Run(() => this.fixture.Client.ExecuteJob(job, cancel.Token));
            await AgentFixture.Within(asked.Task);
            cancel.Cancel();

            // ExecuteJob wraps the cancellation in an AggregateException.
            var error = await Assert.ThrowsAsync<AggregateException>(() => AgentFixture.Within(run));
            Assert.IsAssignableFrom<OperationCanceledException>(error.InnerException);
        }
    }
}
