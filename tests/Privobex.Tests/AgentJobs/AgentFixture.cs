using System;
using System.IO;
using System.Threading.Tasks;
using Privobex.Agents;
using Privobex.Tests.Agents;
using Xunit;

namespace Privobex.Tests.AgentJobs
{
    /// <summary>
    /// The agent program started with `run` on a free loopback port, a client connected to it and
    /// a temporary folder for the files the tests make.
    /// </summary>
    public sealed class AgentFixture : IAsyncLifetime
    {
        private AgentProcess agent;

        public PrivobexAgentClient Client { get; private set; }
        public RemoteFileOperationsExecuter FileOps { get; private set; }
        public string TempFolder { get; } = Path.Combine(Path.GetTempPath(), "privobex-jobs-" + Guid.NewGuid().ToString("N"));

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(this.TempFolder);
            this.agent = new AgentProcess();
            // The tests' own job (EchoJob) must load on the agent too.
            var jobs = typeof(EchoJob).Assembly.Location;
            File.Copy(jobs, Path.Combine(this.agent.Folder, Path.GetFileName(jobs)));
            this.agent.StartInTerminal();
            this.Client = new PrivobexAgentClient(this.agent.Endpoint());
            await this.agent.ConnectAsync(this.Client);
            this.FileOps = new RemoteFileOperationsExecuter(this.Client);
        }

        /// <summary>
        /// A new empty folder under the temporary folder.
        /// </summary>
        public string NewFolder()
        {
            var path = Path.Combine(this.TempFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Waits for the task, failing after 30 seconds instead of hanging the run.
        /// </summary>
        public static async Task Within(Task task)
        {
            if (await Task.WhenAny(task, Task.Delay(30000)) != task)
                throw new TimeoutException("The agent did not answer in time.");

            await task;
        }

        public Task DisposeAsync()
        {
            this.Client?.Dispose();
            this.agent?.Dispose();
            try
            {
                Directory.Delete(this.TempFolder, true);
            }
            catch
            {
            }

            return Task.CompletedTask;
        }
    }

    [CollectionDefinition("Agent jobs")]
    public sealed class AgentJobsCollection : ICollectionFixture<AgentFixture>
    {
    }
}
