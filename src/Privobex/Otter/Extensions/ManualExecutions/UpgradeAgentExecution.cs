/*
 * Upgrades the agent on a set of servers from a package at a URL. The package is downloaded into a
 * size-limited temporary stream. Two required files are extracted into a fresh temporary
 * directory, and the executable's public key is checked against the local agent assembly. Any
 * failure there is logged and yields null, so nothing is upgraded. Otherwise one upgrade task per
 * server ID runs concurrently, all reading the same directory, which is deleted after every task
 * ends. Each task sends the files to the server's agent, then reconnects until the agent answers
 * or five attempts fail.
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
using Inedo.ExecutionEngine.Executer;
using Privobex.IO;
using Privobex.Otter.Data;
using Privobex.Otter.Extensions.Agents;
using Privobex.Otter.ManualExecutions;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.ManualExecutions
{
    public sealed class UpgradeAgentExecution : ManualExecution
    {
        /// <summary>
        /// 2 * 1024 * 1024 = 2,097,152 bytes; casting 1024 to long keeps the arithmetic 64-bit.
        /// </summary>
        private const long MaxDownloadSize = 2 * (long)1024 * 1024;

        /// <summary>
        /// Each ID gets its own upgrade task, so a duplicated ID upgrades that server twice at the
        /// same time.
        /// </summary>
        [Persistent]
        public int[] ServerIds { get; set; }
        [Persistent]
        public string SourceUrl { get; set; }

        public override async Task ExecuteAsync(IManualExecutionContext context)
        {
            // Checked before downloading, so an empty list costs no network transfer.
            if (this.ServerIds == null || this.ServerIds.Length < 1)
            {
                context.Log.LogWarning("No servers are specified to upgrade.");
                return;
            }

            // A null path means the download already logged its error.
            string downloadedAgentPath = await DownloadAgentAsync(context);
            if (string.IsNullOrEmpty(downloadedAgentPath))
                return;

            try
            {
                var tasks = new List<Task>();
                foreach (var serverId in this.ServerIds)
                    tasks.Add(this.UpgradeAgentAsync(context, serverId, downloadedAgentPath));

                // An exception a task does not catch itself, such as one from UpdateAgentAsync,
                // surfaces here after all tasks finish; the finally block still removes the
                // directory.
                await Task.WhenAll(tasks);
            }
            finally
            {
                // clean up
                try
                {
                    context.Log.LogDebug("Cleaning up temporary files in " + downloadedAgentPath + "...");
                    // The delete is recursive and its failures are ignored, so a locked file can
                    // leave the directory behind.
                    Directory.Delete(downloadedAgentPath, true);
                }
                catch
                {
                }
            }
        }

        private async Task UpgradeAgentAsync(IManualExecutionContext context, int serverId, string downloadedAgentPath)
        {
            var server = await new DB.Context(false).Servers_GetServerSlimAsync(serverId);
            if (server == null)
            {
                context.Log.LogError($"Invalid server (ID={serverId})");
                return;
            }

            // A configuration that does not deserialize to IHostedAgent ends only this server's
            // task, leaving the other servers running.
            var agentConfig = Persistence.DeserializeFromPersistedObjectXml(server.Agent_Configuration) as IHostedAgent;
            if (agentConfig == null)
            {
                context.Log.LogError("Server \"" + server.Server_Name + "\" does not use the InedoAgent.");
                return;
            }

            using (var log = context.Log.CreateChildScope("Upgrade " + server.Server_Name))
            {
                var endpoint = agentConfig.GetEndpoint();

                log.LogDebug("Agent endpoint is " + endpoint?.ToString());

                using (var agent = new MetaAgentClient(endpoint))
                {
                    log.LogInformation("Connecting to agent...");
                    try
                    {
                        // A failed connect logs and returns, so this server is skipped without
                        // failing the whole execution.
                        await agent.ConnectAsync();
                    }
                    catch (Exception ex)
                    {
                        log.LogError("Unable to connect to agent: " + ex.Message);
                        return;
                    }

                    log.LogInformation("Connection established; sending updated agent...");
                    // Sends every top-level file in the directory, which holds just the two
                    // extracted files, with empty sequences for the last two arguments.
                    await agent.UpdateAgentAsync(AgentType.Win, Directory.GetFiles(downloadedAgentPath), Enumerable.Empty<string>(), Enumerable.Empty<string>());
                }

                log.LogInformation("Agent update sent; waiting for upgrade to complete...");
                var tries = 0;
                while (true)
                {
                    tries++;

                    // The wait comes before each attempt, so the agent gets at least 25 seconds
                    // over five attempts; a cancelled token throws here, outside the try, and ends
                    // the loop instead of being caught.
                    await Task.Delay(5000, context.CancellationToken);

                    using (var agent = new MetaAgentClient(endpoint))
                    {
                        try
                        {
                            log.LogDebug("Trying to establish connection to agent...");
                            await agent.ConnectAsync();
                            log.LogDebug("Agent connection established.");
                            // Stores the version the agent now reports as a string, or null when
                            // it reports none.
                            await new DB.Context(false).Servers_UpdateServerStatusAsync(serverId, null, agent.MetaServerVersion?.ToString());
                            break;
                        }
                        catch
                        {
                            // After the fifth failed attempt the agent is reported as not
                            // responding and the completion message is skipped.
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

        private async Task<string> DownloadAgentAsync(IManualExecutionContext context)
        {
            using (var log = context.Log.CreateChildScope("Download Agent Update"))
            {
                try
                {
                    log.LogInformation("Downloading updated agent from " + this.SourceUrl + "...");

                    // UseDefaultCredentials sends the process's own credentials to the server, and
                    // turning off read buffering lets the body stream straight into tempStream.
                    var webRequest = WebRequest.CreateHttp(this.SourceUrl);
                    webRequest.UseDefaultCredentials = true;
                    webRequest.AllowReadStreamBuffering = false;
                    using (var tempStream = TemporaryStream.Create(MaxDownloadSize))
                    {
                        using (var webResponse = await webRequest.GetResponseAsync())
                        using (var netStream = webResponse.GetResponseStream())
                        {
                            log.LogDebug("Connection established; transferring data...");
                            // CheckSize is handed to this copy overload; it throws
                            // ExecutionFailureException once given a count above MaxDownloadSize.
                            await netStream.CopyToAsync(tempStream, 81920, context.CancellationToken, CheckSize);
                            // Rewound so ZipArchive reads from the start of the downloaded data.
                            tempStream.Position = 0;
                        }

                        log.LogInformation("Download complete; extracting files...");

                        using (var zip = new ZipArchive(tempStream, ZipArchiveMode.Read))
                        {
                            // A new GUID in "n" format (32 hex digits, no hyphens) gives each run
                            // its own directory.
                            var tempPath = Path.Combine(Path.GetTempPath(), "InedoAgent", Guid.NewGuid().ToString("n"));
                            try
                            {
                                log.LogDebug("Creating temporary directory: " + tempPath);
                                Directory.CreateDirectory(tempPath);

                                void extract(string name)
                                {
                                    log.LogDebug($"Extracting {name}...");
                                    // GetEntry matches the entry's full path, so a required file
                                    // stored inside a folder of the archive is not found.
                                    var entry = zip.GetEntry(name);
                                    if (entry == null)
                                        throw new ExecutionFailureException("The specified URL does not refer to a valid agent download (missing " + name + ").");

                                    // Only the entry's file name is used; this overload throws if
                                    // the file already exists, which the fresh directory rules
                                    // out.
                                    entry.ExtractToFile(Path.Combine(tempPath, entry.Name));
                                }

                                extract("InedoAgentService.exe");
                                extract("Inedo.Agents.dll");

                                log.LogInformation("Verifying agent public key...");
                                var localAssembly = typeof(AgentEndpoint).Assembly;
                                // GetAssemblyName reads the file's metadata without loading it
                                // into this process.
                                var sourcePublicKey = AssemblyName.GetAssemblyName(Path.Combine(tempPath, "InedoAgentService.exe")).GetPublicKey();
                                // The key must be present and equal to the key of the assembly
                                // that contains AgentEndpoint, or the package is rejected.
                                if (sourcePublicKey == null || !AH.Equals(localAssembly.GetName().GetPublicKey(), sourcePublicKey))
                                    throw new ExecutionFailureException("The agent executable in the downloaded file has an invalid public key.");

                                log.LogInformation("Download and verification complete.");
                                return tempPath;
                            }
                            catch
                            {
                                // manual execution; we can't be sure when files will be cleaned up, so clean up now
                                try
                                {
                                    // The half-filled directory is removed before rethrowing,
                                    // because on failure no path reaches ExecuteAsync for it to
                                    // delete.
                                    Directory.Delete(tempPath, true);
                                }
                                catch
                                {
                                }
                                throw;
                            }
                        }
                    }
                }
                catch (ExecutionFailureException ex)
                {
                    // Expected failures log only their message, while unexpected ones log the full
                    // exception text; cancellation propagates instead of returning null.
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

        internal static void CheckSize(long bytesReceived)
        {
            // Exactly 2,097,152 bytes passes; 2,097,153 throws.
            if (bytesReceived > UpgradeAgentExecution.MaxDownloadSize)
                throw new ExecutionFailureException("The specified URL does not refer to a valid agent download (maximum length exceeded).");
        }
    }
}
