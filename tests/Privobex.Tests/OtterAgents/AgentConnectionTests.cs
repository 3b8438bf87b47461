using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Inedo.ExecutionEngine.Executer;
using Privobex.Agents;
using Privobex.Otter.Extensibility.Agents;
using Privobex.Otter.Extensions.Agents;
using Privobex.Otter.Extensions.Agents.Local;
using Privobex.Otter.Extensions.Agents.PowerShell;
using Privobex.Otter.Extensions.Agents.Tcp;
using Privobex.Otter.Extensions.Configurations;
using Privobex.Otter.Extensions.Configurations.Files;
using Privobex.Tests.Agents;
using Privobex.Tests.Ssh;
using Xunit;

namespace Privobex.Tests.OtterAgents
{
    /// <summary>
    /// A server reached through each agent type that connects here: files written and read
    /// back, and a process run, through the services the agent's connection offers.
    /// </summary>
    public class AgentConnectionTests
    {
        /// <summary>
        /// Shared by the test for each agent type. The folder must exist on the server the agent
        /// reaches.
        /// </summary>
        internal static async Task ReachServerAsync(OtterAgent agent, string folder)
        {
            var files = await agent.GetServiceAsync<IFileOperationsExecuter>();
            var path = files.CombinePath(folder, "hello.txt");
            await SftpTests.WriteAsync(files, path, "hello otter");
            Assert.True(await files.FileExistsAsync(path));
            Assert.Equal("hello otter", await SftpTests.ReadAsync(files, path));

            // Exit code 3 shows that a non-zero exit code is passed through and not turned into a
            // failure.
            Assert.Equal(new[] { "out: agent-process", "exit: 3" }, await RunAsync(agent, "/bin/sh", "-c \"echo agent-process; exit 3\""));
        }

        internal static async Task<string[]> RunAsync(OtterAgent agent, string fileName, string arguments)
        {
            var executer = await agent.GetServiceAsync<IRemoteProcessExecuter>();
            // A concurrent queue, because output events may arrive on another thread.
            var lines = new System.Collections.Concurrent.ConcurrentQueue<string>();
            using (var process = executer.CreateProcess(new RemoteProcessStartInfo { FileName = fileName, Arguments = arguments, WorkingDirectory = "/tmp" }))
            {
                process.OutputDataReceived += (s, e) => lines.Enqueue("out: " + e.Data);
                process.Start();
                await process.WaitAsync(CancellationToken.None);
                // This gives late output events time to be queued before the exit line.
                await Task.Delay(100);
                lines.Enqueue("exit: " + process.ExitCode);
            }
            return lines.ToArray();
        }

        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "otter-agents-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public async Task LocalAgent_ReachesThisServer()
        {
            using (var agent = new LocalAgent())
                await ReachServerAsync(agent, NewFolder());
        }

        [Fact]
        public async Task LocalAgent_Simulated_ReadsButDropsWrites()
        {
            var folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "kept.txt"), "x");
            // True runs the agent in simulation: reads reach the disk, deletes and creates are
            // dropped.
            using (var agent = new LocalAgent(true))
            {
                var files = await agent.GetServiceAsync<IFileOperationsExecuter>();
                Assert.True(await files.FileExistsAsync(Path.Combine(folder, "kept.txt")));
                await files.DeleteFilesAsync(new[] { Path.Combine(folder, "kept.txt") });
                await files.CreateDirectoryAsync(Path.Combine(folder, "new"));
            }
            Assert.True(File.Exists(Path.Combine(folder, "kept.txt")));
            Assert.False(Directory.Exists(Path.Combine(folder, "new")));
        }

        [Fact]
        public async Task TcpAgent_ReachesTheAgentService()
        {
            using (var service = new AgentProcess())
            {
                // The agent must be listening before the TCP agent connects.
                await service.StartInTerminalAndWaitAsync();

                using (var agent = new TcpAgent { HostName = "127.0.0.1", Port = service.Port })
                {
                    await ReachServerAsync(agent, NewFolder());
                    // Collecting runs Privobex.dll's code on the agent: it stands in the agent's own build output.
                    var context = OtterAgentsData.NewContext();
                    context.Agent = agent;
                    // Collecting mounts runs on the agent and returns one entry per mount, and the
                    // root must be among them.
                    var mounts = (MultiConfiguration<MountConfiguration>)await ScriptEngineStandIn.ExecuteOperationAsync("Files::Collect-Mounts", null, context);
                    Assert.Contains(mounts, m => m.Name == "/" && m.Exists && m.TotalSize > 0);
                }

                // The agent service runs no isolated or impersonated sessions.
                using (var nested = (TcpAgent)new TcpAgent { HostName = "127.0.0.1", Port = service.Port }.GetNestedAgent(false, "someone", null))
                    await Assert.ThrowsAsync<NotSupportedException>(() => nested.GetServiceAsync<IFileOperationsExecuter>());
            }
        }

        [Fact]
        public async Task PowerShellAgent_ReachesOnlyThisMachine()
        {
            using (var agent = new PowerShellAgent { ServerName = "localhost" })
            {
                await ReachServerAsync(agent, NewFolder());
                // The default endpoint is plain HTTP on port 5985.
                Assert.Equal("http://localhost:5985/wsman", (await agent.GetConnectionAsync()).Endpoint);
            }

            // Any host other than this machine is refused.
            using (var agent = new PowerShellAgent { ServerName = "winhost.example" })
                await Assert.ThrowsAsync<NotSupportedException>(() => agent.GetServiceAsync<IFileOperationsExecuter>());
        }

        [Fact]
        public async Task AgentsWithoutConnection_Fail()
        {
            // NullAgent fails at once with an execution failure. PullTcpAgent has no connection to
            // give.
            Assert.Throws<ExecutionFailureException>(() => new NullAgent().GetService<IFileOperationsExecuter>());
            using (var agent = new PullTcpAgent())
                await Assert.ThrowsAsync<NotImplementedException>(() => agent.GetServiceAsync<IFileOperationsExecuter>());
        }
    }
}
