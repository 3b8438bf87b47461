using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Agents;
using Xunit;

namespace Privobex.Tests.Agents
{
    /// <summary>
    /// One agent (`run`, AES key) shared by the tests of the protocol's rules.
    /// </summary>
    public sealed class AgentFixture : IDisposable
    {
        public AgentFixture()
        {
            // A 16-byte key.
            this.Agent = new AgentProcess(Enumerable.Range(100, 16).Select(i => (byte)i).ToArray());
            // Not awaited: each test's ConnectAsync retries until the agent answers.
            this.Agent.StartInTerminal();
        }

        internal AgentProcess Agent { get; }

        internal async Task<PrivobexAgentClient> ConnectAsync()
        {
            var client = new PrivobexAgentClient(this.Agent.Endpoint());
            await this.Agent.ConnectAsync(client);
            return client;
        }

        public void Dispose() => this.Agent.Dispose();
    }

    public sealed class AgentProtocolTests : IClassFixture<AgentFixture>
    {
        private readonly AgentFixture fixture;

        public AgentProtocolTests(AgentFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task CommandThatThrowsOnTheAgent_ThrowsThatExceptionOnTheClient()
        {
            var missing = Path.Combine(this.fixture.Agent.Folder, "missing.txt");
            using (var client = await this.fixture.ConnectAsync())
            {
                var ex = await Assert.ThrowsAsync<FileNotFoundException>(() => client.OpenFileAsync(missing, FileMode.Open, FileAccess.Read, FileShare.Read));
                Assert.Contains("missing.txt", ex.Message);

                // the connection survives the error
                using (var stream = await client.OpenFileAsync(missing, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                }

                Assert.True(File.Exists(missing));
            }
        }

        [Fact]
        public async Task ClientWithAnotherKey_IsRefusedAndTheAgentServesOn()
        {
            // With a key other than the agent's, the refusal is an AgentConnectionException, not a
            // SocketException, so ConnectAsync does not retry.
            using (var intruder = new PrivobexAgentClient(this.fixture.Agent.Endpoint(new byte[16])))
            {
                var ex = await Assert.ThrowsAsync<AgentConnectionException>(() => this.fixture.Agent.ConnectAsync(intruder));
                Assert.Equal(AgentConnectionError.Forbidden, ex.Reason);
            }

            // The agent still serves a client with the right key after the refusal.
            using (var client = await this.fixture.ConnectAsync())
                Assert.NotNull(client.MetaServerVersion);
        }

        [Fact]
        public async Task UpdateAgent_WritesAssembliesAndExtensions()
        {
            // Its own agent: an update restarts the agent.
            using (var agent = new AgentProcess())
            {
                agent.StartInTerminal();
                var extensions = Path.Combine(agent.Folder, "Extensions");
                Directory.CreateDirectory(extensions);
                File.WriteAllText(Path.Combine(extensions, "old.upack"), "old");
                var source = Path.Combine(agent.Folder, "new.upack");
                File.WriteAllText(source, "new extension");
                var assembly = Path.Combine(agent.Folder, "new", "Updated.dll");
                Directory.CreateDirectory(Path.GetDirectoryName(assembly));
                File.WriteAllText(assembly, "new assembly");

                using (var client = new MetaAgentClient(agent.Endpoint()))
                {
                    await agent.ConnectAsync(client);
                    // "old.upack" names a file in Extensions to delete; the assembly lands in the
                    // agent's folder.
                    await client.UpdateAgentAsync(AgentType.Privobex, new[] { assembly }, new[] { source }, new[] { "old.upack" });
                }

                Assert.Equal("new extension", File.ReadAllText(Path.Combine(extensions, "new.upack")));
                Assert.False(File.Exists(Path.Combine(extensions, "old.upack")));
                Assert.Equal("new assembly", File.ReadAllText(Path.Combine(agent.Folder, "Updated.dll")));
            }
        }

        [Fact]
        public async Task RunningJob_SendsItsOutputAndIsReachedByItsCancellation()
        {
            using (var client = await this.fixture.ConnectAsync())
            using (var process = client.CreateProcess(new RemoteProcessStartInfo { FileName = "/bin/sh", Arguments = "-c \"echo started; exec sleep 60\"" }))
            {
                var started = new TaskCompletionSource<string>();
                process.OutputDataReceived += (s, e) => started.TrySetResult(e.Data);
                process.Start();

                // The 20 s limit makes a stalled agent fail the test instead of hanging it.
                Assert.Same(started.Task, await Task.WhenAny(started.Task, Task.Delay(20000)));
                Assert.Equal("started", started.Task.Result);

                process.Terminate();
                var wait = process.WaitAsync(default);
                Assert.Same(wait, await Task.WhenAny(wait, Task.Delay(20000)));
                // A terminated process leaves a non-zero exit code.
                Assert.NotEqual(0, process.ExitCode);
            }
        }
    }
}
