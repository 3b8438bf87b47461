using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Agents;
using Xunit;

namespace Privobex.Tests.Agents
{
    public sealed class AgentServiceTests
    {
        /// <summary>
        /// A 32-byte key, a different size from the fixture's 16.
        /// </summary>
        private static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();

        [Fact]
        public async Task Run_AnswersAClientUntilCtrlC()
        {
            using (var agent = new AgentProcess(Key))
            {
                agent.StartInTerminal();
                var path = Path.Combine(agent.Folder, "hello.txt");
                File.WriteAllText(path, "hello from the agent");

                using (var client = new PrivobexAgentClient(agent.Endpoint()))
                {
                    await agent.ConnectAsync(client);
                    // The agent reports the same assembly version as the client's build.
                    Assert.Equal(typeof(AgentType).Assembly.GetName().Version, client.MetaServerVersion);

                    using (var stream = await client.OpenFileAsync(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (var reader = new StreamReader(stream))
                    {
                        Assert.Equal("hello from the agent", reader.ReadToEnd());
                    }
                }

                // Ctrl+C ends run with exit code 0.
                Assert.Equal(0, agent.PressCtrlC());
            }
        }

        [Fact]
        public void InstallThenUninstall_GoThroughTheServiceManager()
        {
            using (var agent = new AgentProcess())
            {
                var services = Path.Combine(agent.Folder, "services");
                var serviceFile = Path.Combine(services, "PrivobexAgent.service");

                // The services folder is passed as PRIVOBEX_SERVICES_DIR, so the service file is
                // written inside the test's folder.
                Assert.Equal(0, agent.Run("install -user=agentuser -password=secret", services));
                var lines = File.ReadAllLines(serviceFile);
                // The service runs the copied program by its full path with "run -s".
                Assert.Contains($"Command=\"{Path.Combine(agent.Folder, AgentProcess.ExeName)}\" run -s", lines);
                Assert.Contains("User=agentuser", lines);
                Assert.Contains("Service installed.", agent.Output);

                Assert.Equal(0, agent.Run("uninstall", services));
                Assert.False(File.Exists(serviceFile));
                Assert.Contains("Service removed.", agent.Output);
            }
        }

        [Theory]
        [InlineData("bogus", "Unknown command: bogus")]
        [InlineData("install -port=1", "Unknown option: -port=1")]
        public void BadCommand_PrintsUsageAndFails(string arguments, string error)
        {
            using (var agent = new AgentProcess())
            {
                // The output is passed as the message so a failure shows what the program printed.
                Assert.True(agent.Run(arguments) != 0, agent.Output);
                Assert.True(agent.Output.Contains(error), agent.Output);
                Assert.Contains("Runs the agent service interactively.", agent.Output);
                Assert.Contains("-password=<value>   The password of the service account.", agent.Output);
                // The usage text does not list runAsService.
                Assert.DoesNotContain("runAsService", agent.Output);
            }
        }
    }
}
