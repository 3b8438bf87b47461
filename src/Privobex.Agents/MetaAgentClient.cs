/*
 * Packs an agent update into one command. Each assembly is read from disk and gzip-compressed into
 * memory, and each updated extension is sent as an open file stream. Each deleted extension name
 * becomes an entry with no stream. The command goes out through the base class, and the method
 * returns once the agent's reply arrives.
 */
namespace Privobex.Agents
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading.Tasks;
    using Privobex.Agents.Commands;

    [Undisclosed]
    public sealed class MetaAgentClient : PrivobexAgentClientBase
    {
        /// <summary>
        /// Passes AgentType.None, so commands are sent under that type. The agent being updated is
        /// named inside the command instead.
        /// </summary>
        public MetaAgentClient(AgentEndpoint endpoint) : base(AgentType.None, endpoint)
        {
        }

        public async Task UpdateAgentAsync(AgentType agentType, IEnumerable<string> assemblyFileNames, IEnumerable<string> updatedExtensionFileNames, IEnumerable<string> deletedExtensionNames)
        {
            var assemblies = new List<UpdateAgentCommand.UpdateFile>();
            foreach (var assemblyFileName in assemblyFileNames)
            {
                using (var sourceFileStream = File.OpenRead(assemblyFileName))
                {
                    var targetStream = new MemoryStream();

                    // leaveOpen is true so disposing the gzip stream writes its final block while
                    // the memory stream stays usable. The position is then rewound so the
                    // compressed payload is read from its start.
                    using (var gzipStream = new GZipStream(targetStream, CompressionMode.Compress, true))
                    {
                        await sourceFileStream.CopyToAsync(gzipStream);
                    }

                    targetStream.Position = 0;

                    // Only the bare file name and its UTC last-write time travel with the data.
                    assemblies.Add(
                        new UpdateAgentCommand.UpdateFile(Path.GetFileName(assemblyFileName), File.GetLastWriteTimeUtc(assemblyFileName), targetStream)
                    );
                }
            }

            var extensions = new List<UpdateAgentCommand.UpdateFile>();
            foreach (var updatedExtensionFileName in updatedExtensionFileNames)
            {
                extensions.Add(
                    new UpdateAgentCommand.UpdateFile(Path.GetFileName(updatedExtensionFileName), File.GetLastWriteTimeUtc(updatedExtensionFileName), File.OpenRead(updatedExtensionFileName))
                );
            }
            foreach (var deletedExtensionName in deletedExtensionNames)
            {
                // A null stream marks the extension for removal. The timestamp is simply the
                // current UTC time.
                extensions.Add(
                    new UpdateAgentCommand.UpdateFile(deletedExtensionName, DateTime.UtcNow, null)
                );
            }

            await this.ExecuteCommandAsync(
                new UpdateAgentCommand
                {
                    AgentType = agentType,
                    Assemblies = assemblies.ToArray(),
                    Extensions = extensions.ToArray()
                }
            );
        }
    }
}
