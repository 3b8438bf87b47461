using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;

namespace Privobex.Agents.Commands
{
    /// <summary>
    /// Sends new agent files: <see cref="Assemblies"/> (gzipped) replace the agent's program files,
    /// and the agent restarts on them once this command is answered; <see cref="Extensions"/> go
    /// to its Extensions folder, where an entry without data deletes the file.
    /// </summary>
    [AgentCommand(MessageTypeCode)]
    public sealed class UpdateAgentCommand : AgentCommand
    {
        internal const int MessageTypeCode = 100;

        public AgentType AgentType { get; set; }
        public UpdateFile[] Assemblies { get; set; }
        public UpdateFile[] Extensions { get; set; }

        public override void Serialize(Stream stream)
        {
            // The writer is flushed but not disposed, because disposing it would close the
            // caller's stream.
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            // The field order here (type byte, Assemblies, Extensions) must match the reads in
            // Deserialize.
            writer.Write((byte)this.AgentType);
            WriteFiles(writer, this.Assemblies);
            WriteFiles(writer, this.Extensions);
            writer.Flush();
        }
        public override void Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            this.AgentType = (AgentType)reader.ReadByte();
            this.Assemblies = ReadFiles(reader);
            this.Extensions = ReadFiles(reader);
        }

        public override async Task<object> ExecuteAsync()
        {
            // The agent's own load directory, so updated assemblies land where the running agent
            // reads them from.
            var agentPath = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in this.Assemblies)
            {
                // Assemblies arrive gzipped and are decompressed while being written; extension
                // data is written as sent.
                using (var gzip = new GZipStream(file.Data, CompressionMode.Decompress))
                {
                    await WriteFileAsync(Path.Combine(agentPath, Path.GetFileName(file.Name)), gzip, file.LastWriteUtc).ConfigureAwait(false);
                }
            }

            var extensionsPath = Path.Combine(agentPath, "Extensions");
            foreach (var file in this.Extensions)
            {
                // GetFileName drops any directory part of the sent name, so each file lands
                // directly in the Extensions folder.
                var path = Path.Combine(extensionsPath, Path.GetFileName(file.Name));
                if (file.Data == null)
                {
                    // File.Delete does not throw when the file is already gone.
                    File.Delete(path);
                    continue;
                }

                // Created only before a write, so a batch of deletions never creates the folder.
                Directory.CreateDirectory(extensionsPath);
                await WriteFileAsync(path, file.Data, file.LastWriteUtc).ConfigureAwait(false);
            }

            return null;
        }

        /// <summary>
        /// Writes the file beside its target, then moves it over the target: the running agent keeps
        /// the old file that it has mapped.
        /// </summary>
        private static async Task WriteFileAsync(string path, Stream data, DateTime lastWriteUtc)
        {
            // The temporary file sits in the target's folder, so the move or replace stays on one
            // volume.
            var newPath = path + ".new";
            using (var target = File.Create(newPath))
            {
                await data.CopyToAsync(target).ConfigureAwait(false);
            }

            // The time is set before the move, so the final file carries the sent timestamp.
            File.SetLastWriteTimeUtc(newPath, lastWriteUtc);
            // File.Replace needs an existing target and File.Move fails on one, hence the branch;
            // the null backup name discards the old file.
            if (File.Exists(path))
                File.Replace(newPath, path, null);
            else
                File.Move(newPath, path);
        }

        private static void WriteFiles(BinaryWriter writer, UpdateFile[] files)
        {
            // A null array is written as a zero count and reads back as an empty array, not null.
            files = files ?? new UpdateFile[0];
            writer.Write(files.Length);
            foreach (var file in files)
            {
                writer.Write(file.Name);
                writer.Write(file.LastWriteUtc.Ticks);
                // A presence flag; a null Data reads back as null, which ExecuteAsync treats as a
                // deletion for extensions.
                writer.Write(file.Data != null);
                if (file.Data != null)
                {
                    var data = new MemoryStream();
                    // Data is read from its current position to the end; it is not rewound first.
                    file.Data.CopyTo(data);
                    writer.Write((int)data.Length);
                    // GetBuffer may be longer than the data, so only Length bytes are written.
                    writer.Write(data.GetBuffer(), 0, (int)data.Length);
                }
            }
        }
        private static UpdateFile[] ReadFiles(BinaryReader reader)
        {
            var files = new UpdateFile[reader.ReadInt32()];
            for (int i = 0; i < files.Length; i++)
            {
                var name = reader.ReadString();
                // Ticks come back with Utc kind, matching the UTC value that was written.
                var lastWriteUtc = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
                var data = reader.ReadBoolean() ? new MemoryStream(reader.ReadBytes(reader.ReadInt32())) : null;
                files[i] = new UpdateFile(name, lastWriteUtc, data);
            }

            return files;
        }

        public sealed class UpdateFile
        {
            public UpdateFile(string name, DateTime lastWriteUtc, Stream data)
            {
                this.Name = name;
                this.LastWriteUtc = lastWriteUtc;
                this.Data = data;
            }

            public string Name { get; }
            public DateTime LastWriteUtc { get; }
            public Stream Data { get; }
        }
    }
}
