// Replaces the SDK's TemporaryStream and the Stream.CopyToAsync overload with a progress callback
// (Privobex.IO): only Otter's agent upgrade uses them.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.IO
{
    /// <summary>
    /// A scratch stream for data of unknown length: memory up to the given size, a temporary file
    /// (deleted when the stream is closed) beyond it.
    /// </summary>
    public static class TemporaryStream
    {
        public static Stream Create(long expectedMaxLength) => new SpillingStream(expectedMaxLength);

        private sealed class SpillingStream : Stream
        {
            private readonly long memoryLimit;
            private Stream inner = new MemoryStream();

            public SpillingStream(long memoryLimit) => this.memoryLimit = memoryLimit;

            public override bool CanRead => true;
            public override bool CanSeek => true;
            public override bool CanWrite => true;
            public override long Length => this.inner.Length;
            public override long Position { get => this.inner.Position; set => this.inner.Position = value; }

            public override void Flush() => this.inner.Flush();
            public override int Read(byte[] buffer, int offset, int count) => this.inner.Read(buffer, offset, count);
            public override long Seek(long offset, SeekOrigin origin) => this.inner.Seek(offset, origin);
            public override void SetLength(long value) => this.inner.SetLength(value);
            public override void Write(byte[] buffer, int offset, int count)
            {
                if (this.inner is MemoryStream memory && memory.Position + count > this.memoryLimit)
                {
                    var file = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                    var position = memory.Position;
                    memory.Position = 0;
                    memory.CopyTo(file);
                    file.Position = position;
                    this.inner = file;
                }
                this.inner.Write(buffer, offset, count);
            }
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    this.inner.Dispose();
                base.Dispose(disposing);
            }
        }
    }

    public static partial class StreamExtensions
    {
        /// <summary>Copies the stream, reporting the total bytes copied after each block.</summary>
        public static async Task CopyToAsync(this Stream source, Stream destination, int bufferSize, CancellationToken cancellationToken, Action<long> progressAction)
        {
            var buffer = new byte[bufferSize];
            long total = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
            {
                await destination.WriteAsync(buffer, 0, read, cancellationToken).ConfigureAwait(false);
                total += read;
                progressAction?.Invoke(total);
            }
        }
    }
}
