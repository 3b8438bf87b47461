using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Privobex.Tests.Ssh
{
    [Collection("sshd")]
    public sealed class SshShellFileOperationsTests
    {
        private readonly SshServerFixture server;

        public SshShellFileOperationsTests(SshServerFixture server) => this.server = server;

        [Fact]
        public async Task CopiesZipsUnzipsAndClearsOnTheRemoteSide()
        {
            var root = this.server.NewFolder();
            // The space and "$x" in names check that remote shell commands quote paths; unquoted,
            // $x would be expanded.
            Directory.CreateDirectory(root + "/src/sub dir");
            File.WriteAllText(root + "/src/a.txt", "A");
            File.WriteAllText(root + "/src/sub dir/b $x.txt", "B");
            using (var client = await this.server.ConnectAsRootAsync())
            {
                var ops = client.GetFileOps();
                var names = new[] { "a.txt", "sub dir/b $x.txt" };
                // The destination folder and its "sub dir" do not exist beforehand; the copy must
                // produce them.
                await ops.FileCopyBatchAsync(root + "/src", names, root + "/same", names, true, true);
                // Folder x exists before this copy, which renames a.txt to x/1.txt and the nested
                // b to 2.txt.
                Directory.CreateDirectory(root + "/renamed/x");
                await ops.FileCopyBatchAsync(root + "/src", names, root + "/renamed", new[] { "x/1.txt", "2.txt" }, true, false);
                await ops.CopyFileAsync(root + "/src/a.txt", root + "/same/a.txt", false);
                await ops.CopyFileAsync(root + "/src/a.txt", root + "/same/sub dir/b $x.txt", true);
                Assert.Equal("B", File.ReadAllText(root + "/renamed/2.txt"));
                Assert.Equal("A", File.ReadAllText(root + "/renamed/x/1.txt"));
                Assert.Equal("A", File.ReadAllText(root + "/same/sub dir/b $x.txt"));

                await ops.CreateZipFileAsync(root + "/src", root + "/out.zip");
                // The archive keeps the "sub dir" structure.
                await ops.ExtractZipFileAsync(root + "/out.zip", root + "/unzipped", true);
                Assert.Equal("A", File.ReadAllText(root + "/unzipped/a.txt"));
                Assert.Equal("B", File.ReadAllText(root + "/unzipped/sub dir/b $x.txt"));
                // Without overwrite, a file already there is kept.
                File.WriteAllText(root + "/unzipped/a.txt", "kept");
                await ops.ExtractZipFileAsync(root + "/out.zip", root + "/unzipped", false);
                Assert.Equal("kept", File.ReadAllText(root + "/unzipped/a.txt"));

                // Clearing empties the folder but keeps the folder itself.
                await ops.ClearDirectoryAsync(root + "/unzipped");
                Assert.True(Directory.Exists(root + "/unzipped"));
                Assert.Empty(Directory.EnumerateFileSystemEntries(root + "/unzipped"));
            }
        }

        [Fact]
        public async Task FailingRemoteCommandsRaiseIOException()
        {
            var root = this.server.NewFolder();
            using (var client = await this.server.ConnectAsRootAsync())
            {
                var ops = client.GetFileOps();
                var ex = await Assert.ThrowsAsync<IOException>(() => ops.CopyFileAsync(root + "/missing.txt", root + "/copy.txt", true));
                // The remote error names the missing file, and that text ends up in the
                // exception's message.
                Assert.Contains("missing.txt", ex.Message);
                await Assert.ThrowsAsync<IOException>(() => ops.ExtractZipFileAsync(root + "/missing.zip", root + "/out", true));
                await Assert.ThrowsAsync<IOException>(() => ops.FileCopyBatchAsync(root + "/none", new[] { "a" }, root + "/dest", new[] { "a" }, true, false));
            }
        }
    }
}
