using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Inedo.Serialization;
using Privobex.Agents;
using Privobex.Otter.Data;
using Privobex.Otter.Execution;
using Privobex.Otter.Extensions.Agents.Local;
using Privobex.Otter.Extensions.Agents.Tcp;
using Privobex.Otter.Extensions.GeneralExecutions;
using Privobex.Otter.GeneralExecutions;
using Privobex.Tests.Agents;
using Privobex.Tests.Otter;
using Xunit;
using static Privobex.Tests.OtterAgents.OtterAgentsData;

namespace Privobex.Tests.OtterAgents
{
    /// <summary>
    /// UpgradeAgentExecution downloads an agent package over HTTP and pushes it to a running agent
    /// service, then records the version the agent reports.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class UpgradeAgentTests
    {
        /// <summary>Serves one response body at http://127.0.0.1:port/agent.zip until disposed.</summary>
        private sealed class PackageServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public PackageServer(byte[] body)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                this.Url = $"http://127.0.0.1:{port}/agent.zip";
                this.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                this.listener.Start();
                Task.Run(async () =>
                {
                    while (this.listener.IsListening)
                    {
                        var request = await this.listener.GetContextAsync();
                        request.Response.ContentLength64 = body.Length;
                        await request.Response.OutputStream.WriteAsync(body, 0, body.Length);
                        request.Response.Close();
                    }
                });
            }

            public string Url { get; }
            public void Dispose() => this.listener.Close();
        }

        private static byte[] Package(params (string name, string path)[] entries)
        {
            var buffer = new MemoryStream();
            using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
            {
                foreach (var (name, path) in entries)
                    zip.CreateEntryFromFile(path, name);
            }
            return buffer.ToArray();
        }

        private static async Task<GeneralExecutionTestContext> UpgradeAsync(string url, params int[] serverIds)
        {
            var context = new GeneralExecutionTestContext("Upgrade Agents");
            using (context)
                await new UpgradeAgentExecution { ServerIds = serverIds, SourceUrl = url }.ExecuteAsync(context);
            return context;
        }

        [Fact]
        public async Task Upgrade_PushesPackageToTheAgentAndRecordsItsVersion()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            using (var service = new AgentProcess())
            {
                service.StartInTerminal();
                using (var probe = new MetaAgentClient(service.Endpoint()))
                    await service.ConnectAsync(probe);

                var serverName = Unique("agent");
                int serverId = DB.Servers_CreateOrUpdateServer(serverName, "M", null, null, Persistence.SerializeToPersistedObjectXml(new TcpAgent { HostName = "127.0.0.1", Port = service.Port })).Value;
                var package = Package(("PrivobexAgentService.exe", Path.Combine(bin, AgentProcess.ExeName)), ("Privobex.Agents.dll", Path.Combine(bin, "Privobex.dll")));
                using (var server = new PackageServer(package))
                {
                    var context = await UpgradeAsync(server.Url, serverId);
                    Assert.Contains("Agent upgrade complete.", context.Messages);
                }

                Assert.Equal(File.ReadAllBytes(Path.Combine(bin, "Privobex.dll")), File.ReadAllBytes(Path.Combine(service.Folder, "Privobex.Agents.dll")));
                Assert.False(string.IsNullOrEmpty(DB.Servers_GetServerSlim(serverId).Agent_Version));
            }
        }

        [Fact]
        public async Task Upgrade_RejectsBadPackagesAndOtherAgents()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            int localServer = DB.Servers_CreateOrUpdateServer(Unique("local"), "M", null, null, Persistence.SerializeToPersistedObjectXml(new LocalAgent())).Value;

            using (var server = new PackageServer(Package(("PrivobexAgentService.exe", Path.Combine(bin, AgentProcess.ExeName)))))
                Assert.Contains("The specified URL does not refer to a valid agent download (missing Privobex.Agents.dll).", (await UpgradeAsync(server.Url, localServer)).Messages);

            using (var server = new PackageServer(new byte[3 * 1024 * 1024]))
                Assert.Contains("The specified URL does not refer to a valid agent download (maximum length exceeded).", (await UpgradeAsync(server.Url, localServer)).Messages);

            // An agent not signed like this library is refused.
            using (var server = new PackageServer(Package(("PrivobexAgentService.exe", Path.Combine(bin, "Privobex.Tests.dll")), ("Privobex.Agents.dll", Path.Combine(bin, "Privobex.dll")))))
                Assert.Contains("The agent executable in the downloaded file has an invalid public key.", (await UpgradeAsync(server.Url, localServer)).Messages);

            var package = Package(("PrivobexAgentService.exe", Path.Combine(bin, AgentProcess.ExeName)), ("Privobex.Agents.dll", Path.Combine(bin, "Privobex.dll")));
            using (var server = new PackageServer(package))
                Assert.Contains(" does not use the PrivobexAgent.", string.Join("\n", (await UpgradeAsync(server.Url, localServer)).Messages));
        }
    }
}
