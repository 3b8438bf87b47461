using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Privobex.IO;
using Xunit;

namespace Privobex.Tests.AgentJobs
{
    /// <summary>
    /// LocalFileOperationsExecuter and LocalProcess on this machine, no agent in between.
    /// </summary>
    public sealed class LocalWorkTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own root folder, which
        /// Dispose removes.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "privobex-local-" + Guid.NewGuid().ToString("N"));
        private readonly LocalFileOperationsExecuter fileOps = new LocalFileOperationsExecuter();

        public LocalWorkTests() => Directory.CreateDirectory(this.root);

        [Fact]
        public async Task FileOperationsOnThisMachine()
        {
            var source = this.fileOps.CombinePath(this.root, "in");
            await this.fileOps.CreateDirectoryAsync(this.fileOps.CombinePath(source, "a/b"));
            // These paths use forward slashes, as does the /bin/sh test below, so this class
            // expects a Unix-like machine.
            File.WriteAllText(Path.Combine(source, "a/b/c.txt"), "c");
            File.WriteAllText(Path.Combine(source, "top.txt"), "top");

            var listed = await this.fileOps.GetFileSystemInfosAsync(source, new MaskingContext(new[] { "a/**" }, null));
            Assert.Equal(2, listed.Count);

            // Zip entries keep their folders on this machine's separator.
            var zip = Path.Combine(this.root, "in.zip");
            await this.fileOps.CreateZipFileAsync(source, zip);
            await this.fileOps.ExtractZipFileAsync(zip, Path.Combine(this.root, "out"), false);
            Assert.Equal("c", File.ReadAllText(Path.Combine(this.root, "out", "a", "b", "c.txt")));

            // FileMode.Append only allows write access. Appending "!" to "top" gives the "top!"
            // checked below.
            using (var stream = await this.fileOps.OpenFileAsync(Path.Combine(this.root, "out", "top.txt"), FileMode.Append, FileAccess.Write))
                stream.Write(new byte[] { (byte)'!' }, 0, 1);
            // The single source name is paired with the single target name, so top.txt lands as
            // x/y.txt, and the missing x folder gets created.
            await this.fileOps.FileCopyBatchAsync(Path.Combine(this.root, "out"), new[] { "top.txt" }, Path.Combine(this.root, "copy"), new[] { "x/y.txt" }, false, true);
            Assert.Equal("top!", File.ReadAllText(Path.Combine(this.root, "copy", "x", "y.txt")));

            // One source name with no target name: lists of different lengths must be refused.
            await Assert.ThrowsAsync<ArgumentException>(() => this.fileOps.FileCopyBatchAsync(source, new[] { "top.txt" }, this.root, new string[0], false, false));
            await this.fileOps.ClearDirectoryAsync(source);
            // GetFileSystemEntries would throw if the folder were gone. This check therefore also
            // shows that clearing keeps the folder itself.
            Assert.Empty(Directory.GetFileSystemEntries(source));
        }

        [Fact]
        public async Task ProcessOnThisMachine()
        {
            var output = new List<string>();
            var errors = new List<string>();
            var outputFile = Path.Combine(this.root, "out.txt");
            using (var process = new LocalProcess(new RemoteProcessStartInfo { FileName = "/bin/sh", Arguments = "-c \"echo one; echo two >&2; exit 4\"" }))
            {
                // The handlers lock because output and error lines may be raised on different
                // threads.
                process.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data); };
                process.ErrorDataReceived += (s, e) => { lock (errors) errors.Add(e.Data); };
                process.Start();
                await ((IRemoteProcess)process).WaitAsync(CancellationToken.None);

                // The exit code 4 set by the script must read the same through the class and
                // through IRemoteProcess.
                Assert.Equal(4, process.ExitCode);
                Assert.Equal(4, ((IRemoteProcess)process).ExitCode);
            }

            Assert.Equal(new[] { "one" }, output);
            Assert.Equal(new[] { "two" }, errors);

            // With an output file, standard output goes there instead of the events.
            using (var process = new LocalProcess(new RemoteProcessStartInfo { FileName = "/bin/echo", Arguments = "to the file", OutputFileName = outputFile }))
            {
                process.OutputDataReceived += (s, e) => output.Add(e.Data);
                process.Start();
                await process.Task;
            }

            // echo ends its line with "\n", and the file holds exactly that.
            Assert.Equal("to the file\n", File.ReadAllText(outputFile));
            // The only entry is still "one" from the first process. Output sent to the file raises
            // no events.
            Assert.Single(output);
        }

        [Fact]
        public void ZipEntryOutsideTheTargetIsRefused()
        {
            var zip = Path.Combine(this.root, "evil.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                archive.CreateEntry("a/../../outside.txt");

            Assert.Throws<InvalidDataException>(() => this.fileOps.ExtractZipFile(zip, Path.Combine(this.root, "out"), true));
            // The refusal must happen before anything is written outside the target folder.
            Assert.False(File.Exists(Path.Combine(this.root, "outside.txt")));
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(this.root, true);
            }
            catch
            {
            }
        }
    }
}
