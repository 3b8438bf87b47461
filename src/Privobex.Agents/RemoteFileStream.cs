/*
 * Presents a file held open on the agent as a seekable Stream, addressed by a file id, using one
 * 64 KiB window buffer that mirrors a range of the file starting at currentBufferOffset. Reads
 * copy from the window and, when it runs out, move it to the current position and refill it with a
 * FileReadCommand; writes fill the window, mark it dirty and grow the locally tracked length. A
 * dirty window goes back as a FileWriteCommand before it moves, before Seek leaves it, before
 * SetLength, on Flush and on Dispose, which also sends FileCloseCommand. The synchronous members
 * block on their async counterparts.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Agents.Commands;

namespace Privobex.Agents
{
    sealed class RemoteFileStream : Stream
    {
        private PrivobexAgentClient agent;
        /// <summary>
        /// Sent with every command so the agent knows which open file to act on.
        /// </summary>
        private Guid fileId;

        /// <summary>
        /// May sit anywhere inside the window's data or just past it; after a far Seek it equals
        /// currentBufferOffset with an empty window.
        /// </summary>
        private long currentPosition;
        private long currentBufferOffset;
        /// <summary>
        /// Its size caps each FileReadCommand request and each FileWriteCommand payload.
        /// </summary>
        private byte[] currentBuffer = new byte[65536];
        /// <summary>
        /// Kept locally: set by the constructor, raised by writes past the end and replaced by
        /// SetLength, so Length never asks the agent.
        /// </summary>
        private long fileLength;
        /// <summary>
        /// Count of valid bytes from the window start; zero means the next read must fetch.
        /// </summary>
        private int currentBufferLength;
        /// <summary>
        /// Set by any write into the window and cleared only after a FileWriteCommand completes, so
        /// a failed send leaves it set.
        /// </summary>
        private bool dirtyBuffer;
        private bool disposed;
        /// <summary>
        /// Only CanRead and CanWrite consult this value.
        /// </summary>
        private FileAccess fileAccess;

        /// <summary>
        /// The window starts empty at offset 0, so the first read triggers a fetch.
        /// </summary>
        public RemoteFileStream(PrivobexAgentClient agent, Guid fileId, long fileLength, FileAccess fileAccess)
        {
            this.agent = agent;
            this.fileId = fileId;
            this.fileLength = fileLength;
            this.fileAccess = fileAccess;
        }

        public override bool CanRead
        {
            get { return (this.fileAccess & FileAccess.Read) != 0; }
        }
        public override bool CanWrite
        {
            get { return (this.fileAccess & FileAccess.Write) != 0; }
        }
        public override bool CanSeek
        {
            get { return true; }
        }
        public override long Length
        {
            get { return this.fileLength; }
        }
        public override long Position
        {
            get
            {
                return this.currentPosition;
            }
            set
            {
                this.Seek(value, SeekOrigin.Begin);
            }
        }

        public override void Flush()
        {
            this.FlushAsync().WaitAndUnwrapExceptions();
        }
        /// <summary>
        /// The token is not passed on; the flush always runs to completion.
        /// </summary>
        public override Task FlushAsync(System.Threading.CancellationToken cancellationToken)
        {
            return this.FlushBufferAsync();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return TaskExtensions.Result(this.ReadAsync(buffer, offset, count));
        }
        /// <summary>
        /// Loops until count bytes are copied or the end of the file is reached, so a short result
        /// means end of file. Example: window at 0 holding 65536 bytes, position 65000, count 1000:
        /// 536 bytes come from the window, then the window moves to 65536 and is fetched, and the
        /// next pass copies the other 464.
        /// </summary>
        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken)
        {
            int totalBytesRead = 0;
            int writeIndex = offset;

            while (totalBytesRead < count && this.currentPosition < this.fileLength)
            {
                // Zero or negative when the position is at or past the window's data, which skips
                // the copy and goes straight to a refetch.
                var remainingInBuffer = (int)(this.currentBufferOffset + this.currentBufferLength - this.currentPosition);
                if (remainingInBuffer > 0)
                {
                    var bytesToCopy = Math.Min(count - totalBytesRead, remainingInBuffer);
                    Buffer.BlockCopy(this.currentBuffer, (int)(this.currentPosition - this.currentBufferOffset), buffer, writeIndex, bytesToCopy);
                    totalBytesRead += bytesToCopy;
                    writeIndex += bytesToCopy;
                    this.currentPosition += bytesToCopy;
                }

                if (totalBytesRead < count && this.currentPosition < this.fileLength)
                {
                    // The window restarts at the current position; dirty data is flushed first,
                    // so pending writes still go out at the old offset.
                    await this.FlushBufferAsync();
                    this.currentBufferOffset = this.currentPosition;
                    // FetchBufferAsync flushes again, but the window is already clean, so no
                    // second write is sent.
                    await FetchBufferAsync();
                }
            }

            return totalBytesRead;
        }

        /// <summary>
        /// The fast path needs more than one byte left in the window; otherwise the base Stream
        /// implementation reads one byte through Read, which may fetch a new window.
        /// </summary>
        public override int ReadByte()
        {
            if (this.currentPosition >= this.fileLength)
                return -1;
            else if (this.currentBufferOffset + this.currentBufferLength - this.currentPosition > 1)
            {
                byte result = this.currentBuffer[this.currentPosition - this.currentBufferOffset];
                this.currentPosition++;
                return result;
            }
            else
                return base.ReadByte();
        }

        /// <summary>
        /// A position inside the window (or just past its data) keeps the window; any other
        /// position flushes it and starts an empty window there.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            long value;
            switch (origin)
            {
                case SeekOrigin.Begin:
                    value = offset;
                    break;
                case SeekOrigin.Current:
                    value = this.currentPosition + offset;
                    break;
                case SeekOrigin.End:
                    value = this.fileLength + offset;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Example: window at 4096 holding 100 bytes. Seeking to 4196 keeps the window, so a
            // write there appends to it; seeking to 4197 flushes and starts an empty window at
            // 4197.
            if (value < this.currentBufferOffset || value > this.currentBufferOffset + this.currentBufferLength)
            {
                this.FlushBufferAsync().WaitAndUnwrapExceptions();
                this.currentBufferOffset = value;
                this.currentBufferLength = 0;
            }

            this.currentPosition = value;
            return this.currentPosition;
        }

        public override void SetLength(long value)
        {
            // SetLength sends FileSetLengthCommand only when the length actually changes. Pending
            // writes go first, and the window is cut to the new length, so a later flush does not
            // grow the file again.
            if (value != this.fileLength)
            {
                this.FlushBufferAsync().WaitAndUnwrapExceptions();
                // Example: window at 65536 holding 1000 bytes and a new length of 66000 keeps
                // min(1000, 464) = 464 bytes; a new length of 60000 gives max(0, -5536) = 0,
                // emptying the window.
                this.currentBufferLength = (int)Math.Min(this.currentBufferLength, Math.Max(0, value - this.currentBufferOffset));
                // The local length changes only after the agent accepts the command, so a failure
                // leaves Length unchanged.
                this.agent.ExecuteCommandAsync(new FileSetLengthCommand { FileId = this.fileId, Length = value }).WaitAndUnwrapExceptions();
                this.fileLength = value;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.WriteAsync(buffer, offset, count).WaitAndUnwrapExceptions();
        }
        /// <summary>
        /// Space is measured against the window's capacity, not its valid length, so writes may
        /// extend the window's data. Example: window at 0, position 65000, count 1000: 536 bytes
        /// fill the window, it is flushed, a new empty window opens at 65536, and the last 464
        /// bytes land there, left dirty. The token is not used.
        /// </summary>
        public override async Task WriteAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken)
        {
            int totalBytesWritten = 0;
            int readIndex = offset;

            while (totalBytesWritten < count)
            {
                int remainingInBuffer = (int)(this.currentBufferOffset + this.currentBuffer.Length - this.currentPosition);
                if (remainingInBuffer > 0)
                {
                    this.dirtyBuffer = true;
                    var bytesToCopy = Math.Min(count - totalBytesWritten, remainingInBuffer);
                    Buffer.BlockCopy(buffer, readIndex, this.currentBuffer, (int)(this.currentPosition - this.currentBufferOffset), bytesToCopy);
                    totalBytesWritten += bytesToCopy;
                    readIndex += bytesToCopy;
                    this.currentPosition += bytesToCopy;
                    // Grows the valid length to cover the written range but never shrinks it, so
                    // overwriting the middle keeps later fetched bytes.
                    this.currentBufferLength = Math.Max(this.currentBufferLength, (int)(this.currentPosition - this.currentBufferOffset));
                    // The agent learns of the larger file only when this window is flushed.
                    if (this.currentPosition > this.fileLength)
                        this.fileLength = this.currentPosition;
                }

                if (totalBytesWritten < count)
                {
                    await this.FlushBufferAsync();
                    this.currentBufferOffset = this.currentPosition;
                    this.currentBufferLength = 0;
                }
            }
        }

        /// <summary>
        /// Writes straight into the window only when more than one valid byte follows the position;
        /// otherwise the base Stream implementation writes one byte through Write.
        /// </summary>
        public override void WriteByte(byte value)
        {
            if ((this.currentBufferOffset + this.currentBufferLength - this.currentPosition) > 1)
            {
                this.dirtyBuffer = true;
                this.currentBuffer[this.currentPosition - this.currentBufferOffset] = value;
                this.currentPosition++;

                if (this.currentPosition > this.fileLength)
                    this.fileLength = this.currentPosition;
            }
            else
                base.WriteByte(value);
        }

        /// <summary>
        /// The close runs even if the flush fails. A failed flush is then thrown, so data lost
        /// during Dispose is reported; errors from the close are swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !this.disposed)
            {
                // Set before flushing, so a second Dispose after a failed flush neither retries
                // the write nor sends another close.
                this.disposed = true;
                try
                {
                    this.FlushBufferAsync().WaitAndUnwrapExceptions();
                }
                finally
                {
                    try
                    {
                        this.agent.ExecuteCommandAsync(new FileCloseCommand { FileId = this.fileId }).WaitAndUnwrapExceptions();
                    }
                    catch { }
                }
            }

            base.Dispose (disposing);
        }

        /// <summary>
        /// Sends the window at currentBufferOffset only if it is dirty.
        /// </summary>
        private async Task FlushBufferAsync()
        {
            if (this.dirtyBuffer)
            {
                var data = this.currentBuffer;
                // Sends only the valid bytes of the window; for example, 100 bytes written at
                // offset 0 send 100 bytes instead of 65536.
                if (this.currentBufferLength != this.currentBuffer.Length)
                {
                    data = new byte[this.currentBufferLength];
                    Buffer.BlockCopy(this.currentBuffer, 0, data, 0, this.currentBufferLength);
                }

                // Written at the window's own offset, which is why every window move flushes
                // first.
                await this.agent.ExecuteCommandAsync(new FileWriteCommand
                {
                    FileId = this.fileId,
                    Offset = this.currentBufferOffset,
                    Data = data
                });
                this.dirtyBuffer = false;
            }
        }
        /// <summary>
        /// Always asks for a full window from currentBufferOffset; a shorter reply, such as near
        /// the end of the file, sets currentBufferLength to the number of bytes returned.
        /// </summary>
        private async Task FetchBufferAsync()
        {
            // Pending writes must leave before the window's contents are replaced by the fetched
            // bytes.
            await this.FlushBufferAsync();
            var data = await this.agent.ExecuteCommandAsync<byte[]>(new FileReadCommand
            {
                FileId = this.fileId,
                Offset = this.currentBufferOffset,
                Length = this.currentBuffer.Length
            });
            Buffer.BlockCopy(data, 0, this.currentBuffer, 0, data.Length);
            this.currentBufferLength = data.Length;
        }
    }
}
