/*
 * Wraps an open FileStream for reads and writes at explicit offsets. It keeps its own copy of the
 * position so that back-to-back sequential calls skip the seek.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Privobex.IO;

namespace Privobex.Agents
{
    internal sealed class OpenHostedFile : IDisposable
    {
        private FileStream fileStream;
        /// <summary>
        /// Mirrors the stream position after each read and write. When a call's offset equals it,
        /// no seek is made.
        /// </summary>
        private long position;
        private bool disposed;

        private OpenHostedFile(FileStream fileStream)
        {
            this.fileStream = fileStream;
            this.position = fileStream.Position;
        }

        public long Length => this.fileStream.Length;

        public byte[] Read(long offset, int length)
        {
            if (offset != this.position)
            {
                this.fileStream.Position = offset;
                this.position = offset;
            }

            var buffer = new byte[length];

            // Short reads shrink the buffer. With a 10-byte file, Read(8, 4) returns 2 bytes and
            // leaves position at 10, and a read at the end returns an empty array.
            length = this.fileStream.Read(buffer, 0, length);
            if (length < buffer.Length)
                Array.Resize(ref buffer, length);

            this.position += length;
            return buffer;
        }
        public void Write(long offset, byte[] data)
        {
            if (offset != this.position)
            {
                this.fileStream.Position = offset;
                this.position = offset;
            }

            this.fileStream.Write(data, 0, data.Length);

            // The next Write at offset plus data.Length continues without a seek.
            this.position += data.Length;
        }
        public void SetLength(long length)
        {
            this.fileStream.SetLength(length);
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.fileStream?.Dispose();
                this.disposed = true;
            }
        }

        public static OpenHostedFile Open(string fileName, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
        {
            return new OpenHostedFile(FileEx.Open(fileName, fileMode, fileAccess, fileShare));
        }
    }
}
