using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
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
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterAgents
{
    /// <summary>
    /// UpgradeAgentExecution downloads an agent package over HTTP and pushes it to a running agent
    /// service, then records the version the agent reports.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class UpgradeAgentTests
    {
        /// <summary>Serves one response body at every path until disposed.</summary>
        private sealed class PackageServer : LoopbackHttpStandIn
        {
            private readonly byte[] body;

            public PackageServer(byte[] body) => this.body = body;

            /// <summary>
            /// Every request gets the same body whatever its path, so the URL's file name does not
            /// matter.
            /// </summary>
            protected override void Answer(HttpListenerContext context) => Write(context.Response, 200, "application/zip", this.body);
        }

        private static byte[] Package(params (string name, string path)[] entries)
        {
            var buffer = new MemoryStream();
            // Disposing the archive writes its central directory, so the bytes are taken only
            // after this block.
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
        public async Task Upgrade_RestartsTheAgentOnTheSentFilesAndRecordsItsVersion()
        {
            // The next-agent folder beside the test assembly must hold an agent build with a
            // higher version.
            var next = Path.Combine(Path.GetDirectoryName(typeof(UpgradeAgentTests).Assembly.Location), "next-agent");
            var nextVersion = AssemblyName.GetAssemblyName(Path.Combine(next, "Privobex.Agents.dll")).Version;
            Assert.True(nextVersion > typeof(AgentType).Assembly.GetName().Version);
            using (var service = new AgentProcess())
            {
                await service.StartInTerminalAndWaitAsync();

                var serverName = Unique("agent");
                int serverId = DB.Servers_CreateOrUpdateServer(serverName, "M", null, null, Persistence.SerializeToPersistedObjectXml(new TcpAgent { HostName = "127.0.0.1", Port = service.Port })).Value;
                // Entry names are the names the upgrade looks for, whatever the source files are
                // called.
                var package = Package(("PrivobexAgentService.exe", Path.Combine(next, AgentProcess.ExeName)), ("Privobex.Agents.dll", Path.Combine(next, "Privobex.Agents.dll")));
                using (var server = new PackageServer(package))
                {
                    var context = await UpgradeAsync(server.Url + "agent.zip", serverId);
                    Assert.Contains("Agent upgrade complete.", context.Messages);
                }

                // The database records the version the restarted agent reports.
                Assert.Equal(nextVersion.ToString(), DB.Servers_GetServerSlim(serverId).Agent_Version);
                // A new connection after the restart must see the new version and the sent file
                // byte for byte.
                using (var client = new PrivobexAgentClient(service.Endpoint()))
                {
                    await client.ConnectAsync();
                    Assert.Equal(nextVersion, client.MetaServerVersion);
                    using (var stream = await client.OpenFileAsync(Path.Combine(service.Folder, "Privobex.Agents.dll"), FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var data = new MemoryStream();
                        await stream.CopyToAsync(data);
                        Assert.Equal(File.ReadAllBytes(Path.Combine(next, "Privobex.Agents.dll")), data.ToArray());
                    }
                }
            }
        }

        [Fact]
        public async Task Upgrade_RejectsBadPackagesAndOtherAgents()
        {
            var bin = Path.GetDirectoryName(typeof(UpgradeAgentTests).Assembly.Location);
            int localServer = DB.Servers_CreateOrUpdateServer(Unique("local"), "M", null, null, Persistence.SerializeToPersistedObjectXml(new LocalAgent())).Value;

            // Without Privobex.Agents.dll the package is rejected.
            using (var server = new PackageServer(Package(("PrivobexAgentService.exe", Path.Combine(bin, AgentProcess.ExeName)))))
                Assert.Contains("The specified URL does not refer to a valid agent download (missing Privobex.Agents.dll).", (await UpgradeAsync(server.Url + "agent.zip", localServer)).Messages);

            // 3 MiB of zero bytes is refused on length before it is read as a zip.
            using (var server = new PackageServer(new byte[3 * 1024 * 1024]))
                Assert.Contains("The specified URL does not refer to a valid agent download (maximum length exceeded).", (await UpgradeAsync(server.Url + "agent.zip", localServer)).Messages);

            // An agent not signed like this library is refused.
            using (var server = new PackageServer(Package(("PrivobexAgentService.exe", Path.Combine(bin, "Privobex.Tests.dll")), ("Privobex.Agents.dll", Path.Combine(bin, "Privobex.Agents.dll")))))
                Assert.Contains("The agent executable in the downloaded file has an invalid public key.", (await UpgradeAsync(server.Url + "agent.zip", localServer)).Messages);

            // So is one changed after signing: it still names the right public key.
            var exe = File.ReadAllBytes(Path.Combine(bin, AgentProcess.ExeName));
            // The UTF-16 text is located in the executable and one byte is changed from 'S' to
            // 's'. The file still names the same public key but no longer matches its signature.
            // First throws if the text is absent.
            var text = System.Text.Encoding.Unicode.GetBytes("Service removed.");
            int at = Enumerable.Range(0, exe.Length - text.Length).First(i => exe.Skip(i).Take(text.Length).SequenceEqual(text));
            exe[at] = (byte)'s';
            var changed = Path.Combine(Path.GetTempPath(), Unique("changed") + ".exe");
            File.WriteAllBytes(changed, exe);
            using (var server = new PackageServer(Package(("PrivobexAgentService.exe", changed), ("Privobex.Agents.dll", Path.Combine(bin, "Privobex.Agents.dll")))))
                Assert.Contains("The agent executable in the downloaded file has an invalid public key.", (await UpgradeAsync(server.Url + "agent.zip", localServer)).Messages);
            File.Delete(changed);

            // A valid package sent to a LocalAgent server is refused for that server. The messages
            // are joined because only a fragment is matched.
            var package = Package(("PrivobexAgentService.exe", Path.Combine(bin, AgentProcess.ExeName)), ("Privobex.Agents.dll", Path.Combine(bin, "Privobex.Agents.dll")));
            using (var server = new PackageServer(package))
                Assert.Contains(" does not use the PrivobexAgent.", string.Join("\n", (await UpgradeAsync(server.Url + "agent.zip", localServer)).Messages));
        }
    }
}
