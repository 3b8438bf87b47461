using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Privobex.Agents;
using Privobex.IO;
using Xunit;

namespace Privobex.Tests.AgentJobs
{
    /// <summary>
    /// RemoteFileOperationsExecuter against the agent: every call runs there, and files opened
    /// there are read and written through the file commands (RemoteFileStream).
    /// </summary>
    [Collection("Agent jobs")]
    public sealed class RemoteFileOperationsTests
    {
        private readonly AgentFixture fixture;

        public RemoteFileOperationsTests(AgentFixture fixture) => this.fixture = fixture;

        private RemoteFileOperationsExecuter fileOps => this.fixture.FileOps;

        [Fact]
        public async Task DirectoriesFilesAndListing()
        {
            var root = this.fixture.NewFolder();
            Assert.Equal('/', this.fileOps.DirectorySeparator);
            Assert.Equal("\n", this.fileOps.NewLine);
            var sub = this.fileOps.CombinePath(root, "a/b");
            Assert.Equal(root + "/a/b", sub);

            await this.fileOps.CreateDirectoryAsync(sub);
            Assert.True(await this.fileOps.DirectoryExistsAsync(sub));
            File.WriteAllText(Path.Combine(root, "top.txt"), "top");
            File.WriteAllText(Path.Combine(sub, "deep.txt"), "deep!");
            File.WriteAllText(Path.Combine(sub, "deep.log"), "x");

            var all = await this.fileOps.GetFileSystemInfosAsync(root, new MaskingContext(new[] { "**" }, null));
            Assert.Equal(new[] { "a", "a/b", "a/b/deep.log", "a/b/deep.txt", "top.txt" }, all.Select(i => i.FullName.Substring(root.Length + 1)).OrderBy(n => n, StringComparer.Ordinal));
            var txt = await this.fileOps.GetFileSystemInfosAsync(root, new MaskingContext(new[] { "**.txt" }, new[] { "top*" }));
            var deep = Assert.IsType<SlimFileInfo>(Assert.Single(txt));
            Assert.Equal("deep.txt", deep.Name);
            Assert.Equal(5, deep.Size);
            var top = await this.fileOps.GetFileSystemInfosAsync(root, new MaskingContext(new[] { "*" }, null));
            Assert.Equal(new[] { "a", "top.txt" }, top.Select(i => i.Name).OrderBy(n => n));

            var dirInfo = await this.fileOps.GetDirectoryInfoAsync(sub);
            Assert.Equal("b", dirInfo.Name);
            Assert.True(await this.fileOps.FileExistsAsync(Path.Combine(sub, "deep.txt")));
            Assert.False(await this.fileOps.FileExistsAsync(Path.Combine(sub, "none.txt")));

            await this.fileOps.DeleteFilesAsync(Enumerable.Range(0, 12).Select(i => Path.Combine(sub, i + ".none")).Append(Path.Combine(sub, "deep.log")).ToArray());
            Assert.False(File.Exists(Path.Combine(sub, "deep.log")));

            await this.fileOps.MoveDirectoryAsync(Path.Combine(root, "a"), Path.Combine(root, "moved"));
            Assert.Equal("deep!", File.ReadAllText(Path.Combine(root, "moved/b/deep.txt")));

            // A directory that is not empty stays (the error comes back); cleared, it goes.
            await Assert.ThrowsAsync<IOException>(() => this.fileOps.DeleteDirectoriesAsync(new[] { Path.Combine(root, "moved") }));
            await this.fileOps.ClearDirectoryAsync(Path.Combine(root, "moved"));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, "moved")));
            await this.fileOps.DeleteDirectoriesAsync(new[] { Path.Combine(root, "moved") });
            Assert.False(Directory.Exists(Path.Combine(root, "moved")));
        }

        [Fact]
        public async Task CopyMoveAndAttributes()
        {
            var root = this.fixture.NewFolder();
            var source = Path.Combine(root, "source.txt");
            File.WriteAllText(source, "one");

            await this.fileOps.CopyFileAsync(source, Path.Combine(root, "copy.txt"), false);
            Assert.Equal("one", File.ReadAllText(Path.Combine(root, "copy.txt")));
            await Assert.ThrowsAsync<IOException>(() => this.fileOps.CopyFileAsync(source, Path.Combine(root, "copy.txt"), false));

            File.WriteAllText(Path.Combine(root, "target.txt"), "old");
            await this.fileOps.MoveFileAsync(Path.Combine(root, "copy.txt"), Path.Combine(root, "target.txt"), true);
            Assert.Equal("one", File.ReadAllText(Path.Combine(root, "target.txt")));
            Assert.False(File.Exists(Path.Combine(root, "copy.txt")));

            var time = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            await this.fileOps.SetLastWriteTimeAsync(source, time);
            Assert.Equal(time, (await this.fileOps.GetFileInfoAsync(source)).LastWriteTimeUtc);
            await this.fileOps.SetAttributesAsync(source, FileAttributes.ReadOnly);
            Assert.True((await this.fileOps.GetAttributesAsync(source)).HasFlag(FileAttributes.ReadOnly));

            // The batch creates the target folders; a read-only target is overwritten.
            await this.fileOps.FileCopyBatchAsync(root, new[] { "source.txt", "target.txt" }, Path.Combine(root, "batch"), new[] { "x/s.txt", "t.txt" }, true, true);
            await this.fileOps.FileCopyBatchAsync(root, new[] { "target.txt" }, Path.Combine(root, "batch"), new[] { "x/s.txt" }, true, true);
            Assert.Equal("one", File.ReadAllText(Path.Combine(root, "batch/x/s.txt")));
            Assert.Equal("one", File.ReadAllText(Path.Combine(root, "batch/t.txt")));
        }

        [Fact]
        public async Task ZipRoundTripKeepsFolders()
        {
            var root = this.fixture.NewFolder();
            Directory.CreateDirectory(Path.Combine(root, "in/sub/empty"));
            File.WriteAllText(Path.Combine(root, "in/sub/file.txt"), "zipped");

            await this.fileOps.CreateZipFileAsync(Path.Combine(root, "in"), Path.Combine(root, "a.zip"));
            await this.fileOps.ExtractZipFileAsync(Path.Combine(root, "a.zip"), Path.Combine(root, "out"), false);

            Assert.Equal("zipped", File.ReadAllText(Path.Combine(root, "out/sub/file.txt")));
            Assert.True(Directory.Exists(Path.Combine(root, "out/sub/empty")));
            // Extracting again without overwrite fails on the existing file.
            await Assert.ThrowsAsync<IOException>(() => this.fileOps.ExtractZipFileAsync(Path.Combine(root, "a.zip"), Path.Combine(root, "out"), false));
        }

        [Fact]
        public async Task ErrorsComeBackFromTheAgent()
        {
            var root = this.fixture.NewFolder();
            await Assert.ThrowsAsync<FileNotFoundException>(() => this.fileOps.GetFileInfoAsync(Path.Combine(root, "none.txt")));
            await Assert.ThrowsAsync<DirectoryNotFoundException>(() => this.fileOps.GetFileSystemInfosAsync(Path.Combine(root, "none"), MaskingContext.IncludeAll));
            await Assert.ThrowsAsync<FileNotFoundException>(() => this.fileOps.OpenFileAsync(Path.Combine(root, "none.txt"), FileMode.Open, FileAccess.Read));

            // An entry that leads out of the target folder is refused before anything is written.
            var zip = Path.Combine(root, "evil.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("../escaped.txt").Open()))
                writer.Write("x");
            await Assert.ThrowsAsync<InvalidDataException>(() => this.fileOps.ExtractZipFileAsync(zip, Path.Combine(root, "out"), true));
            Assert.False(File.Exists(Path.Combine(root, "escaped.txt")));
        }

        [Fact]
        public async Task WriteTextAndBytesThenReadBack()
        {
            var path = Path.Combine(this.fixture.NewFolder(), "file.txt");
            var bytes = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();
            using (var stream = await this.fileOps.OpenFileAsync(path, FileMode.Create, FileAccess.Write))
            {
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
                    writer.Write("héllo\n");
                stream.Write(bytes, 0, bytes.Length);
                Assert.Equal(7 + bytes.Length, stream.Length);
            }

            var expected = Encoding.UTF8.GetBytes("héllo\n").Concat(bytes).ToArray();
            Assert.Equal(expected, File.ReadAllBytes(path));

            using (var stream = await this.fileOps.OpenFileAsync(path, FileMode.Open, FileAccess.Read))
            {
                Assert.Equal(expected.Length, stream.Length);
                Assert.Equal("héllo", new StreamReader(stream, Encoding.UTF8, false, 16).ReadLine());
                stream.Position = 0;
                var copy = new MemoryStream();
                await stream.CopyToAsync(copy);
                Assert.Equal(expected, copy.ToArray());
            }

            // A write that the agent refuses at the last flush is reported by Dispose.
            var readOnly = await this.fileOps.OpenFileAsync(path, FileMode.Open, FileAccess.Read);
            readOnly.WriteByte(0);
            Assert.Throws<NotSupportedException>(() => readOnly.Dispose());
        }

        [Fact]
        public async Task SeekReadWriteAndSetLength()
        {
            var path = Path.Combine(this.fixture.NewFolder(), "data.bin");
            var original = Enumerable.Range(0, 200000).Select(i => (byte)(i % 251)).ToArray();
            File.WriteAllBytes(path, original);

            using (var stream = await this.fileOps.OpenFileAsync(path, FileMode.Open, FileAccess.ReadWrite))
            {
                // Read in the last window, then go back before it: the read is of the file's start.
                stream.Seek(-10, SeekOrigin.End);
                var buffer = new byte[10];
                Assert.Equal(10, stream.Read(buffer, 0, 10));
                stream.Position = 5;
                Assert.Equal(original[5], (byte)stream.ReadByte());

                // Written past what was read and past the end: flushed whole, the length grows.
                stream.Position = original.Length - 2;
                stream.Read(buffer, 0, 1);
                stream.Write(new byte[] { 1, 2, 3, 4 }, 0, 4);
                Assert.Equal(original.Length + 3, stream.Length);
                stream.Flush();

                stream.Position = 100;
                stream.Write(new byte[] { 9, 9 }, 0, 2);
                stream.Position = original.Length - 1;
                var end = new byte[4];
                Assert.Equal(4, stream.Read(end, 0, 4));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, end);

                // Cut inside what is written but not yet sent: the file ends at the cut.
                stream.Position = 1000;
                stream.Write(new byte[50], 0, 50);
                stream.SetLength(1010);
                Assert.Equal(1010, stream.Length);
            }

            var expected = original.Take(1010).ToArray();
            expected[100] = expected[101] = 9;
            Array.Clear(expected, 1000, 10);
            Assert.Equal(expected, File.ReadAllBytes(path));
        }
    }
}
