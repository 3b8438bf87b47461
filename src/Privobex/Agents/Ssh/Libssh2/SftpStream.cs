/*
 * Exposes an open libssh2 SFTP file handle as a seekable System.IO.Stream. Length, Read, Write,
 * their async forms, SetLength and Dispose run their native calls through the owning channel's
 * Libssh2Session.Invoke/InvokeAsync, passing the channel's sftp pointer. Position, ReadByte and
 * WriteByte call libssh2 directly. A per-stream CancellationTokenSource is handed to every session
 * call, and Dispose cancels it. Dispose then removes the stream from the channel's streams list
 * and closes the handle, so the stream owns its handle.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents.Ssh.Libssh2;

namespace Privobex.Agents.Ssh.Libssh2
{
    internal sealed class SftpStream : Stream
    {
        private readonly IntPtr handle;
        private readonly Libssh2SftpChannel sftpChannel;
        private readonly NativeMethods.SftpFxf fxf;

        private bool disposed;
        /// <summary>
        /// Cancelled only in Dispose; its token goes to every session call and is linked into the
        /// async tokens, so disposing aborts calls still pending.
        /// </summary>
        private readonly CancellationTokenSource disposer = new CancellationTokenSource();

        public SftpStream(IntPtr handle, NativeMethods.SftpFxf fxf, Libssh2SftpChannel sftpChannel)
        {
            this.handle = handle;
            this.fxf = fxf;
            this.sftpChannel = sftpChannel;
        }

        /// <summary>
        /// CanRead and CanWrite come from the flags the file was opened with, not from a server
        /// query.
        /// </summary>
        public override bool CanRead => this.fxf.HasFlag(NativeMethods.SftpFxf.Read);

        public override bool CanWrite => this.fxf.HasFlag(NativeMethods.SftpFxf.Write);

        /// <summary>
        /// Seeking only moves the offset libssh2 keeps on the handle, so it is supported whatever
        /// the open flags are.
        /// </summary>
        public override bool CanSeek => true;

        public override unsafe long Length
        {
            get
            {
                if (this.disposed)
                    throw new ObjectDisposedException("SftpStream");

                // The struct lives on the stack, and its address is safe to use because Invoke
                // returns only after the call has completed. The Linux layout must be used there,
                // or filesize would be read from the wrong offset.
                if (Config.IsLinux)
                {
                    var attrs = new NativeMethods.SFTP_ATTRIBUTES_LINUX();
                    var attrsPtr = (IntPtr)(&attrs);

                    this.Session.Invoke(() => NativeMethods.libssh2_sftp_fstat_ex(this.handle, attrsPtr, 0), this.disposer.Token, this.Sftp);

                    return attrs.filesize;
                }
                else
                {
                    var attrs = new NativeMethods.SFTP_ATTRIBUTES();
                    var attrsPtr = (IntPtr)(&attrs);

                    this.Session.Invoke(() => NativeMethods.libssh2_sftp_fstat_ex(this.handle, attrsPtr, 0), this.disposer.Token, this.Sftp);

                    return attrs.filesize;
                }
            }
        }

        public override long Position
        {
            get
            {
                if (this.disposed)
                    throw new ObjectDisposedException("SftpStream");

                return NativeMethods.libssh2_sftp_tell64(this.handle);
            }
            set
            {
                if (this.disposed)
                    throw new ObjectDisposedException("SftpStream");

                NativeMethods.libssh2_sftp_seek64(this.handle, value);
            }
        }

        /// <summary>
        /// Both come from the owning channel, so every stream of a channel shares one session and
        /// sftp pointer.
        /// </summary>
        private IntPtr Sftp => this.sftpChannel.sftp;
        private Libssh2Session Session => this.sftpChannel.session;

        /// <summary>
        /// This class keeps no write buffer, so Flush only checks for disposal; each Write hands
        /// its data to libssh2 before returning.
        /// </summary>
        public override void Flush()
        {
            if (this.disposed)
                throw new ObjectDisposedException("SftpStream");
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            CheckArguments(buffer, offset, count);
            if (this.disposed)
                throw new ObjectDisposedException("SftpStream");
            if (count == 0)
                return 0;

            // Cancelled if either the caller cancels or the stream is disposed; it is disposed in
            // the finally so the link to the caller's token does not outlive the call.
            var combinedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, this.disposer.Token);

            try
            {
                // Pinning keeps the array from moving while native code writes into it across the
                // await; the handle is freed only after the call ends.
                var ptr = GCHandle.Alloc(buffer, GCHandleType.Pinned);

                try
                {
                    // A read may return fewer bytes than asked, e.g. 1,000 of 4,096, and returns 0
                    // at end of file, as Stream callers expect.
                    var n = await this.Session.InvokeAsync(() => NativeMethods.libssh2_sftp_read(this.handle, IntPtr.Add(ptr.AddrOfPinnedObject(), offset), (IntPtr)count), combinedTokenSource.Token, this.Sftp).ConfigureAwait(false); 
                    return n.ToInt32();
                }
                finally
                {
                    ptr.Free();
                }
            }
            finally
            {
                combinedTokenSource?.Dispose();
            }
        }

        public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            CheckArguments(buffer, offset, count);
            if (this.disposed)
                throw new ObjectDisposedException("SftpStream");
            if (count == 0)
                return;

            var combinedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, this.disposer.Token);

            try
            {
                var ptr = GCHandle.Alloc(buffer, GCHandleType.Pinned);

                try
                {
                    // libssh2 may accept only part of the data per call, so the loop advances both
                    // the pointer and the remaining count. For example, with count 100,000 and
                    // 30,000 written, the next call starts at offset + 30,000 with 70,000 bytes.
                    int bytesWritten = 0;
                    while (bytesWritten < count)
                    {
                        var n = await this.Session.InvokeAsync(() => NativeMethods.libssh2_sftp_write(this.handle, IntPtr.Add(ptr.AddrOfPinnedObject(), offset + bytesWritten), (IntPtr)(count - bytesWritten)), combinedTokenSource.Token, this.Sftp).ConfigureAwait(false);
                        bytesWritten += n.ToInt32();
                    }
                }
                finally
                {
                    ptr.Free();
                }
            }
            finally
            {
                combinedTokenSource?.Dispose();
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckArguments(buffer, offset, count);
            if (this.disposed)
                throw new ObjectDisposedException("SftpStream");
            if (count == 0)
                return 0;

            var ptr = GCHandle.Alloc(buffer, GCHandleType.Pinned);

            try
            {
                // Same as ReadAsync, but it blocks the caller and can be cancelled only by
                // disposal.
                var n = this.Session.Invoke(() => NativeMethods.libssh2_sftp_read(this.handle, IntPtr.Add(ptr.AddrOfPinnedObject(), offset), (IntPtr)count), this.disposer.Token, this.Sftp);
                return n.ToInt32();
            }
            finally
            {
                ptr.Free();
            }
        }

        public override unsafe int ReadByte()
        {
            if (this.disposed)
                throw new ObjectDisposedException("SftpStream");

            byte b;
            // Reads straight into a stack byte without going through the session. On -37 it falls
            // back to base.ReadByte, which reads one byte through Read and so through Invoke; any
            // other result, 0 or negative, is reported as end of stream (-1).
            var n = NativeMethods.libssh2_sftp_read(this.handle, (IntPtr)(&b), (IntPtr)1).ToInt32();

            if (n == 1)
                return b;
            else if (n == -37)
                return base.ReadByte();
            else
                return -1;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckArguments(buffer, offset, count);
            if (this.disposed)
                throw new ObjectDisposedException("SftpStream");
            if (count == 0)
                return;

            var ptr = GCHandle.Alloc(buffer, GCHandleType.Pinned);

            try
            {
                int bytesWritten = 0;
                while (bytesWritten < count)
                {
                    var n = this.Session.Invoke(() => NativeMethods.libssh2_sftp_write(this.handle, IntPtr.Add(ptr.AddrOfPinnedObject(), offset + bytesWritten), (IntPtr)(count - bytesWritten)), this.disposer.Token, this.Sftp);
                    bytesWritten += n.ToInt32();
                }
            }
            finally
            {
                ptr.Free();
            }
        }

        public override unsafe void WriteByte(byte value)
        {
            if (this.disposed)
                throw new ObjectDisposedException("SftpStream");

            // Any result other than exactly 1 byte falls back to base.WriteByte, which writes a
            // one-byte array through Write and its session loop.
            var result = NativeMethods.libssh2_sftp_write(this.handle, (IntPtr)(&value), (IntPtr)1);
            if (result != (IntPtr)1)
                base.WriteByte(value);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (this.disposed)
                throw new ObjectDisposedException("SftpStream");

            // Each origin is turned into an absolute offset, e.g. End with -10 on a 1,000-byte
            // file gives 990. End costs a server fstat for Length, while Begin and Current stay
            // local.
            switch (origin)
            {
                case SeekOrigin.Begin:
                    this.Position = offset;
                    break;
                case SeekOrigin.Current:
                    this.Position = this.Position + offset;
                    break;
                case SeekOrigin.End:
                    this.Position = this.Length + offset;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("origin");
            }

            // Reports the offset libssh2 now holds rather than the value computed above.
            return this.Position;
        }

        public override unsafe void SetLength(long value)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException("value");
            if (this.disposed)
                throw new ObjectDisposedException("SftpStream");

            // Only LIBSSH2_SFTP_ATTR_SIZE is set, so the server changes the size and leaves owner,
            // permissions and times alone. setstat 1 makes fstat_ex send the struct instead of
            // filling it.
            if (Config.IsLinux)
            {
                var attrsLinux = new NativeMethods.SFTP_ATTRIBUTES_LINUX
                {
                    flags = NativeMethods.LIBSSH2_SFTP_ATTR_SIZE,
                    filesize = value
                };

                var attrsLinuxPtr = (IntPtr)(&attrsLinux);

                this.Session.Invoke(() => NativeMethods.libssh2_sftp_fstat_ex(this.handle, attrsLinuxPtr, 1), this.disposer.Token, this.Sftp);
                return;
            }

            var attrs = new NativeMethods.SFTP_ATTRIBUTES
            {
                flags = NativeMethods.LIBSSH2_SFTP_ATTR_SIZE,
                filesize = value
            };

            var attrsPtr = (IntPtr)(&attrs);

            this.Session.Invoke(() => NativeMethods.libssh2_sftp_fstat_ex(this.handle, attrsPtr, 1), this.disposer.Token, this.Sftp);
        }

        protected override void Dispose(bool disposing)
        {
            // Runs once; a second Dispose only reaches base.Dispose. With disposing false, only
            // the flag is set and the handle is not closed.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Locks the list itself, the same object the channel uses to guard it, so
                    // removal cannot race with the channel walking or changing it.
                    lock (this.sftpChannel.streams)
                    {
                        this.sftpChannel.streams.Remove(this);
                    }

                    // Cancelling first stops pending reads and writes before the handle they use
                    // is closed.
                    this.disposer.Cancel();

                    // CancellationToken.None is used because the stream's own token was just
                    // cancelled, and passing it could keep the close from running.
                    this.Session.Invoke(() => NativeMethods.libssh2_sftp_close_handle(this.handle), CancellationToken.None, this.Sftp);
                }

                this.disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// offset may equal buffer.Length only when count is 0; for example, a buffer of 10 with
        /// offset 8 and count 3 gives 11 &gt; 10 and throws.
        /// </summary>
        private static void CheckArguments(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (offset < 0 || offset > buffer.Length)
                throw new ArgumentOutOfRangeException("buffer");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            if ((offset + count) > buffer.Length)
                throw new ArgumentException("The size of offset + count exceeds the buffer length.");
        }
    }
}
