using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Privobex.Agents;
using Xunit;

namespace Privobex.Tests.AgentJobs
{
    /// <summary>
    /// Files opened on the agent (OpenFileAsync): the stream works through the file commands.
    /// </summary>
    [Collection("Agent jobs")]
    public sealed class RemoteFileStreamTests
    {
        private readonly AgentFixture fixture;
        private readonly RemoteFileOperationsExecuter fileOps;

        public RemoteFileStreamTests(AgentFixture fixture)
        {
            this.fixture = fixture;
            this.fileOps = new RemoteFileOperationsExecuter(fixture.Client);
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
                stream.SetLength(original.Length + 1);
            }

            var expected = original.Take(original.Length - 1).Concat(new byte[] { 1, 2 }).ToArray();
            expected[100] = expected[101] = 9;
            Assert.Equal(expected, File.ReadAllBytes(path));
        }
    }
}
