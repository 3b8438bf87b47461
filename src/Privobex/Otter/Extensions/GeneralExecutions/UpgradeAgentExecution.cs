/*
 * Upgrades the TCP agent on a set of servers from a zip downloaded from SourceUrl. ExecuteAsync
 * downloads and verifies once into a fresh temporary directory, starts one upgrade per server ID
 * concurrently, and deletes the directory when all have finished. DownloadAgentAsync caps the
 * download size, extracts two named files and checks both against the strong-name public key of
 * the assembly containing AgentEndpoint. It returns null on failure, so no server is touched.
 * UpgradeAgentAsync pushes the files, then reconnects up to five times, five seconds apart, and
 * records the reported agent version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Privobex.Agents;
using Inedo.Diagnostics;
using Mono.Security;
using Inedo.ExecutionEngine.Executer;
using Privobex.IO;
using Privobex.Otter.Data;
using Privobex.Otter.Extensibility.Agents;
using Privobex.Otter.Extensions.Agents.Tcp;
using Privobex.Otter.GeneralExecutions;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.GeneralExecutions
{
    public sealed class UpgradeAgentExecution : GeneralExecution
    {
        /// <summary>
        /// 2 MiB (2,097,152 bytes): the capacity passed to the temporary stream and the limit
        /// StreamProgress enforces.
        /// </summary>
        private const long MaxDownloadSize = 2L * 1024 * 1024;

        [Persistent]
        public int[] ServerIds { get; set; }

        [Persistent]
        public string SourceUrl { get; set; }

        public override async Task ExecuteAsync(IGeneralExecutionContext context)
        {
            // A null or empty list returns before anything is downloaded.
            if (this.ServerIds == null || this.ServerIds.Length < 1)
            {
                context.Log.LogWarning("No servers are specified to upgrade.");
                return;
            }

            var downloadedAgentPath = await this.DownloadAgentAsync(context);
            // A null path means DownloadAgentAsync has already logged why it failed.
            if (string.IsNullOrEmpty(downloadedAgentPath)) return;

            try
            {
                var upgradeTasks = new List<Task>();
                foreach (var sid in this.ServerIds)
                {
                    // All upgrades start before any is awaited, so they run concurrently and all
                    // read from the same downloaded directory.
                    upgradeTasks.Add(this.UpgradeAgentAsync(context, sid, downloadedAgentPath));
                }

                // WhenAll waits for every upgrade, and the finally block deletes the directory
                // only after all of them are done, even if some throw.
                await Task.WhenAll(upgradeTasks);
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace the upgrade result or
                // exception.
                try
                {
                    context.Log.LogDebug("Cleaning up temporary files in " + downloadedAgentPath + "...");
                    Directory.Delete(downloadedAgentPath, true);
                }
                catch { }
            }
        }

        private async Task UpgradeAgentAsync(IGeneralExecutionContext context, int serverId, string downloadedAgentPath)
        {
            var server = await DB.Servers_GetServerSlimAsync(serverId);
            if (server == null)
            {
                context.Log.LogError($"Invalid server (ID={serverId})");
                return;
            }

            // Any agent type other than TcpAgent becomes null through the as cast. Malformed XML
            // throws because throwOnError is true.
            var tcpAgent = Persistence.DeserializeFromPersistedObjectXml<OtterAgent>(server.Agent_Configuration, true) as TcpAgent;

            if (tcpAgent == null)
            {
                context.Log.LogError($"Server \"{server.Server_Name}\" does not use the PrivobexAgent.");
                return;
            }

            using (var log = context.Log.CreateChildScope("Upgrade " + server.Server_Name))
            {
                var endpoint = tcpAgent.GetEndpoint();
                log.LogDebug("Agent endpoint is " + endpoint);

                using (var agent = new MetaAgentClient(endpoint))
                {
                    log.LogInformation("Connecting to agent...");
                    try
                    {
                        await agent.ConnectAsync();
                    }
                    catch (Exception ex)
                    {
                        log.LogError("Unable to connect to agent: " + ex.Message);
                        return;
                    }

                    log.LogInformation("Connection established; sending updated agent...");
                    // Sends every file in the temporary directory, which holds the two extracted
                    // files.
                    await agent.UpdateAgentAsync(AgentType.Tcp, Directory.GetFiles(downloadedAgentPath), Enumerable.Empty<string>(), Enumerable.Empty<string>());
                }

                log.LogInformation("Agent update sent; waiting for upgrade to complete...");

                // Polling: each try waits 5 seconds first, so the first check comes about 5 s
                // after sending and the fifth failed try, about 25 s in, ends the upgrade with an
                // error. Cancellation during Task.Delay is outside the try and propagates.
                int tries = 0;
                while (true)
                {
                    tries++;
                    await Task.Delay(5000, context.CancellationToken);

                    using (var agent = new MetaAgentClient(endpoint))
                    {
                        try
                        {
                            log.LogDebug("Trying to establish connection to agent...");
                            await agent.ConnectAsync();
                            log.LogDebug("Agent connection established.");

                            // This sits inside the try, so a failure in the database update also
                            // counts as an unreachable try. A null version is stored as null.
                            await DB.Servers_UpdateServerStatusAsync(serverId, null, Agent_Version: agent.MetaServerVersion?.ToString());
                            break;
                        }
                        catch
                        {
                            if (tries >= 5)
                            {
                                context.Log.LogError("Agent is not responding.");
                                return;
                            }

                            context.Log.LogDebug("Agent still unreachable. Trying again in 5 seconds...");
                        }
                    }
                }

                log.LogInformation("Agent upgrade complete.");
            }
        }

        private async Task<string> DownloadAgentAsync(IGeneralExecutionContext context)
        {
            using (var log = context.Log.CreateChildScope("Download Agent Update"))
            {
                try
                {
                    log.LogInformation("Downloading updated agent from " + this.SourceUrl + "...");
                    // UseDefaultCredentials sends the running process's credentials to SourceUrl.
                    var request = WebRequest.CreateHttp(this.SourceUrl);
                    request.UseDefaultCredentials = true;
                    request.AllowReadStreamBuffering = false;// false because we'll eventually copy to a temp stream and there's no reason to cache twice

                    using (var tempStream = TemporaryStream.Create(MaxDownloadSize))
                    {
                        using (var response = await request.GetResponseAsync())
                        using (var responseStream = response.GetResponseStream())
                        {
                            log.LogDebug("Connection established; transferring data...");
                            // StreamProgress throws an ExecutionFailureException once the count
                            // passes MaxDownloadSize. The outer catch logs it and returns null.
                            await responseStream.CopyToAsync(tempStream, bufferSize: 81920, cancellationToken: context.CancellationToken, progressAction: StreamProgress);
                        }

                        // seek to beginning of memory stream to prepare it to be copied
                        tempStream.Position = 0;

                        log.LogInformation("Download complete; extracting files...");

                        using (var zip = new ZipArchive(tempStream, ZipArchiveMode.Read))
                        {
                            // A new random folder under the system temp path, so concurrent
                            // executions do not share files.
                            var tempPath = Path.Combine(Path.GetTempPath(), "PrivobexAgent", Guid.NewGuid().ToString("n"));

                            // GetEntry matches the full entry path, so each file must sit at the
                            // zip root. Its absence is reported as an invalid download.
                            void extractEntry(string name)
                            {
                                log.LogDebug($"Extracting {name}...");
                                var entry = zip.GetEntry(name);
                                if (entry == null)
                                    throw new ExecutionFailureException($"The specified URL does not refer to a valid agent download (missing {name}).");

                                entry.ExtractToFile(Path.Combine(tempPath, entry.Name));
                            }

                            try
                            {
                                log.LogDebug("Creating temporary directory: " + tempPath);
                                Directory.CreateDirectory(tempPath);

                                extractEntry("PrivobexAgentService.exe");
                                extractEntry("Privobex.Agents.dll");

                                log.LogInformation("Verifying agent public key...");
                                // The downloaded executable and library must carry a valid strong-name
                                // signature with the same public key as the assembly containing
                                // AgentEndpoint; an unsigned file has no key and is rejected.
                                var currentAssembly = typeof(AgentEndpoint).Assembly;
                                // Both files must match this key byte for byte. An unsigned
                                // assembly, or one signed with a different key, fails.
                                byte[] expectedPublicKey = currentAssembly.GetName().GetPublicKey();
                                if (!IsSignedWith(Path.Combine(tempPath, "PrivobexAgentService.exe"), expectedPublicKey))
                                {
                                    throw new ExecutionFailureException("The agent executable in the downloaded file has an invalid public key.");
                                }
                                if (!IsSignedWith(Path.Combine(tempPath, "Privobex.Agents.dll"), expectedPublicKey))
                                {
                                    throw new ExecutionFailureException("The agent library in the downloaded file has an invalid public key.");
                                }

                                log.LogInformation("Download and verification complete.");
                                return tempPath;
                            }
                            catch
                            {
                                // Removes the partly filled directory before rethrowing, so a
                                // failed verification leaves no files behind.
                                try
                                {
                                    Directory.Delete(tempPath, true);
                                }
                                catch { }
                                throw;
                            }
                        }
                    }
                }
                catch (ExecutionFailureException ex)
                {
                    log.LogError(ex.Message);
                    return null;
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    log.LogError(ex.ToString());
                    return null;
                }
            }
        }

        /// <summary>
        /// Compares the key embedded in the file with the expected key, then asks StrongName to
        /// check the file's signature with that key. A missing or empty key returns false without
        /// any verification.
        /// </summary>
        private static bool IsSignedWith(string path, byte[] expectedPublicKey)
        {
            byte[] publicKey = AssemblyName.GetAssemblyName(path).GetPublicKey();
            if (publicKey == null || publicKey.Length == 0 || !expectedPublicKey.SequenceEqual(publicKey))
                return false;

            return new StrongName(publicKey).Verify(path);
        }

        /// <summary>
        /// Fails once the reported byte count passes the limit. For example, 2,097,152 passes and
        /// 2,097,153 throws.
        /// </summary>
        internal static void StreamProgress(long bytesReceived)
        {
            if (bytesReceived > MaxDownloadSize)
            {
                throw new ExecutionFailureException("The specified URL does not refer to a valid agent download (maximum length exceeded).");
            }
        }
    }
}
