using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Privobex.Agents.Ssh.Libssh2;
using Privobex.IO;
using Xunit;

namespace Privobex.Tests.Ssh
{
    [Collection("sshd")]
    public sealed class SftpTests
    {
        private readonly SshServerFixture server;

        public SftpTests(SshServerFixture server) => this.server = server;

        [Fact]
        public async Task CreatesListsReadsWritesTruncatesRenamesAndDeletes()
        {
            // NewFolder creates only the parent, so the first CreateDirectoryAsync makes a folder
            // that is not there yet.
            var dir = this.server.NewFolder() + "/sftp";
            using (var client = await this.server.ConnectAsRootAsync())
            {
                var ops = client.GetFileOps();
                await ops.CreateDirectoryAsync(dir);
                await ops.CreateDirectoryAsync(dir + "/sub");
                await WriteAsync(ops, dir + "/a.txt", "hello world");
                await WriteAsync(ops, dir + "/sub/b.txt", "second file");

                using (var stream = await ops.OpenFileAsync(dir + "/a.txt", FileMode.Open, FileAccess.ReadWrite))
                {
                    // Truncates "hello world" (11 bytes) to "hello". Append then adds "!", giving
                    // "hello!".
                    stream.SetLength(5);
                    Assert.Equal(5, stream.Length);
                }
                using (var stream = await ops.OpenFileAsync(dir + "/a.txt", FileMode.Append, FileAccess.Write))
                    await stream.WriteAsync(Encoding.UTF8.GetBytes("!"), 0, 1);
                Assert.Equal("hello!", await ReadAsync(ops, dir + "/a.txt"));
                Assert.Equal("second file", await ReadAsync(ops, dir + "/sub/b.txt"));

                // A whole-second time, so the round trip does not depend on sub-second precision.
                var mtime = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
                await ops.SetLastWriteTimeAsync(dir + "/sub/b.txt", mtime);
                // The listing is recursive: sub/b.txt shows up next to sub. It is sorted ordinally
                // because the server's order is not part of the check.
                var list = await ops.GetFileSystemInfosAsync(dir, MaskingContext.IncludeAll);
                Assert.Equal(new[] { dir + "/a.txt", dir + "/sub", dir + "/sub/b.txt" }, list.Select(i => i.FullName).OrderBy(n => n, StringComparer.Ordinal));
                var b = Assert.IsType<SlimFileInfo>(list.Single(i => i.FullName.EndsWith("b.txt")));
                // 11 is the UTF-8 byte count of "second file".
                Assert.Equal(11, b.Size);
                Assert.Equal(mtime, b.LastWriteTimeUtc);
                Assert.IsType<SlimDirectoryInfo>(list.Single(i => i.FullName.EndsWith("sub")));
                var masked = await ops.GetFileSystemInfosAsync(dir, new MaskingContext(new[] { "sub/*" }, null));
                Assert.Equal(dir + "/sub/b.txt", Assert.Single(masked).FullName);

                await ops.MoveFileAsync(dir + "/a.txt", dir + "/c.txt", false);
                Assert.False(await ops.FileExistsAsync(dir + "/a.txt"));
                Assert.Equal("hello!", await ReadAsync(ops, dir + "/c.txt"));

                await ops.MoveDirectoryAsync(dir + "/sub", dir + "/sub2");
                await ops.DeleteFilesAsync(new[] { dir + "/c.txt", dir + "/sub2/b.txt" });
                await ops.DeleteDirectoriesAsync(new[] { dir + "/sub2" });
                Assert.Empty(await ops.GetFileSystemInfosAsync(dir, MaskingContext.IncludeAll));
                // The server runs on this machine, so remote paths can also be checked through the
                // local file system.
                Assert.False(Directory.Exists(dir + "/sub2"));
            }
        }

        [Fact]
        public async Task CreateNewRefusesAnExistingFileAndMissingPathsAreReported()
        {
            var dir = this.server.NewFolder();
            File.WriteAllText(dir + "/keep.txt", "keep");
            using (var client = await this.server.ConnectAsRootAsync())
            {
                var ops = client.GetFileOps();
                // CreateNew on an existing file must fail without truncating it. The next line
                // checks the content survived.
                await Assert.ThrowsAsync<SftpException>(() => ops.OpenFileAsync(dir + "/keep.txt", FileMode.CreateNew, FileAccess.Write));
                Assert.Equal("keep", File.ReadAllText(dir + "/keep.txt"));
                // Append creates a file that is not there yet.
                using (await ops.OpenFileAsync(dir + "/appended.txt", FileMode.Append, FileAccess.Write)) { }
                Assert.True(File.Exists(dir + "/appended.txt"));

                var missing = await Assert.ThrowsAsync<SftpException>(() => ops.OpenFileAsync(dir + "/none.txt", FileMode.Open, FileAccess.Read));
                // The server's status code is carried on the exception.
                Assert.Equal(2, missing.SftpErrorCode);
                // Missing paths map to .NET exceptions by kind. A missing parent folder makes
                // CreateDirectoryAsync fail rather than create the whole chain.
                await Assert.ThrowsAsync<FileNotFoundException>(() => ops.GetFileInfoAsync(dir + "/none.txt"));
                await Assert.ThrowsAsync<DirectoryNotFoundException>(() => ops.GetFileSystemInfosAsync(dir + "/none", MaskingContext.IncludeAll));
                await Assert.ThrowsAsync<DirectoryNotFoundException>(() => ops.CreateDirectoryAsync(dir + "/none/sub"));
            }
        }

        /// <summary>
        /// FileMode.Create replaces any existing content. The text is written as UTF-8 without a
        /// byte order mark.
        /// </summary>
        internal static async Task WriteAsync(Privobex.Agents.IFileOperationsExecuter ops, string path, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            using (var stream = await ops.OpenFileAsync(path, FileMode.Create, FileAccess.Write))
                await stream.WriteAsync(bytes, 0, bytes.Length);
        }

        internal static async Task<string> ReadAsync(Privobex.Agents.IFileOperationsExecuter ops, string path)
        {
            using (var stream = await ops.OpenFileAsync(path, FileMode.Open, FileAccess.Read))
            using (var reader = new StreamReader(stream))
                return await reader.ReadToEndAsync();
        }
    }
}
