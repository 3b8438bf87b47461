/*
 * Runs SFTP file and directory operations over one native libssh2 SFTP handle through its
 * Libssh2Session. Each public method checks disposal and arguments, pins paths as UTF-8 with
 * MarshaledString, and runs the native call via the session's InvokeAsync or InvokeHandleAsync
 * with the disposer token and the sftp handle. An SftpException with code 2 is either rethrown as
 * a .NET not-found exception or swallowed, depending on the method. Streams from OpenAsync are
 * listed so Dispose can close them, cancel pending calls and shut the handle down. Attribute
 * buffers follow the Linux or other native struct layout chosen by Config.IsLinux.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.Agents.Ssh.Libssh2
{
    internal sealed class Libssh2SftpChannel : SftpChannel
    {
        /// <summary>
        /// Its token goes to every session call this channel makes; Dispose cancels it so calls
        /// still in flight see cancellation, then disposes it.
        /// </summary>
        private readonly CancellationTokenSource disposer = new CancellationTokenSource();
        internal IntPtr sftp;
        internal Libssh2Session session;
        /// <summary>
        /// Every stream returned by OpenAsync, guarded by locking the list itself; Dispose takes a
        /// snapshot of it and disposes each entry.
        /// </summary>
        internal List<SftpStream> streams = new List<SftpStream>();
        private bool disposed;

        internal Libssh2SftpChannel(IntPtr sftp, Libssh2Session session)
        {
            this.sftp = sftp;
            this.session = session;
        }

        ~Libssh2SftpChannel()
        {
            this.Dispose(false);
        }

        public override async Task<Stream> OpenAsync(
          string fileName,
          FileAccess fileAccess,
          FileMode fileMode,
          PosixFileMode permissions)
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(Libssh2SftpChannel));
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException(nameof(fileName));
            // Mapping the flags first means an unsupported FileMode throws before any native
            // string is pinned or any call is made.
            var flags = Libssh2SftpChannel.Convert(fileAccess, fileMode);
            // The using block lasts past the await, so the path stays pinned while the native open
            // reads it through the lambda.
            using (MarshaledString nativeFileName = new MarshaledString(fileName))
            {
                var fileHandle = await this.session.InvokeHandleAsync((Func<IntPtr>)(() => NativeMethods.libssh2_sftp_open_ex(this.sftp, nativeFileName.Pointer, nativeFileName.Length, flags, permissions.OctalValue, 0)), this.disposer.Token, this.sftp).ConfigureAwait(false);
                var sftpStream = new SftpStream(fileHandle, flags, this);
                // The add is locked because Dispose may snapshot the list from another thread.
                lock (this.streams)
                    this.streams.Add(sftpStream);
                return sftpStream;
            }
        }

        public override async Task<IList<SftpFileInfo>> ListDirectoryAsync(
          string directoryName)
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(Libssh2SftpChannel));
            if (string.IsNullOrEmpty(directoryName))
                throw new ArgumentNullException(nameof(directoryName));
            List<SftpFileInfo> files = new List<SftpFileInfo>();
            try
            {
                using (MarshaledString nativeDirectoryName = new MarshaledString(directoryName))
                {
                    // The directory is opened with read flags and mode 0; the handle is closed in
                    // the finally below whatever happens in the read loop.
                    var directoryHandle = await this.session.InvokeHandleAsync((Func<IntPtr>)(() => NativeMethods.libssh2_sftp_open_ex(this.sftp, nativeDirectoryName.Pointer, nativeDirectoryName.Length, NativeMethods.SftpFxf.Read, 0, 1)), this.disposer.Token, this.sftp).ConfigureAwait(false);
                    try
                    {
                        // Names are read into a 1024-byte buffer; longentry receives the long
                        // listing form, which this method never decodes.
                        byte[] buffer = new byte[1024];
                        byte[] longentry = new byte[1024];
                        // The attribute buffer is sized to the native layout of the current
                        // platform, so readdir writes one struct of the expected shape.
                        int attrsSize = Config.IsLinux ? Marshal.SizeOf(typeof(NativeMethods.SFTP_ATTRIBUTES_LINUX)) : Marshal.SizeOf(typeof(NativeMethods.SFTP_ATTRIBUTES));
                        byte[] attrsData = new byte[attrsSize];
                        while (true)
                        {
                            // All three buffers are pinned anew on each pass and freed in nested
                            // finally blocks, so no pin outlives an iteration even if the awaited
                            // read throws.
                            GCHandle attrsHandle = GCHandle.Alloc(attrsData, GCHandleType.Pinned);
                            try
                            {
                                GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                                try
                                {
                                    GCHandle longentryHandle = GCHandle.Alloc(longentry, GCHandleType.Pinned);
                                    try
                                    {
                                        // rc is the byte length of the entry name written into
                                        // buffer.
                                        int rc = await this.session.InvokeAsync((Func<int>)(() => NativeMethods.libssh2_sftp_readdir_ex(directoryHandle, bufferHandle.AddrOfPinnedObject(), new IntPtr(buffer.Length), longentryHandle.AddrOfPinnedObject(), new IntPtr(longentry.Length), attrsHandle.AddrOfPinnedObject())), this.disposer.Token, this.sftp).ConfigureAwait(false);
                                        // Any rc of zero or less ends the listing; for an entry
                                        // "a.txt" rc is 5 and only those 5 bytes are decoded.
                                        if (rc > 0)
                                        {
                                            string entryName = Encoding.UTF8.GetString(buffer, 0, rc);
                                            // The self and parent entries are dropped so callers
                                            // get only real children.
                                            if (entryName != "." && entryName != "..")
                                            {
                                                // On Linux the Linux layout is read out and
                                                // converted to SFTP_ATTRIBUTES, so SftpFileInfo
                                                // receives the same struct type on every platform.
                                                if (Config.IsLinux)
                                                    files.Add(new SftpFileInfo(this.CombinePath(directoryName, entryName), (NativeMethods.SFTP_ATTRIBUTES)Marshal.PtrToStructure<NativeMethods.SFTP_ATTRIBUTES_LINUX>(attrsHandle.AddrOfPinnedObject())));
                                                else
                                                    files.Add(new SftpFileInfo(this.CombinePath(directoryName, entryName), Marshal.PtrToStructure<NativeMethods.SFTP_ATTRIBUTES>(attrsHandle.AddrOfPinnedObject())));
                                            }
                                        }
                                        else
                                            break;
                                    }
                                    finally
                                    {
                                        longentryHandle.Free();
                                    }
                                }
                                finally
                                {
                                    bufferHandle.Free();
                                }
                            }
                            finally
                            {
                                attrsHandle.Free();
                            }
                        }
                    }
                    finally
                    {
                        // The close is a direct native call, not routed through the session, and
                        // also runs when the loop or a read throws.
                        NativeMethods.libssh2_sftp_close_handle(directoryHandle);
                    }
                }
            }
            catch (SftpException ex) when (ex.SftpErrorCode == 2)
            {
                // Code 2 from either the open or a read reaches here and is surfaced as
                // DirectoryNotFoundException, keeping the SFTP error as inner exception.
                throw new DirectoryNotFoundException(ex.Message, ex);
            }

            return files;
        }

        public override async Task DeleteFileAsync(string fileName)
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(Libssh2SftpChannel));
            using (MarshaledString nativeFileName = new MarshaledString(fileName))
            {
                try
                {
                    // A code 2 failure is swallowed, so deleting a file that does not exist
                    // completes without error; any other SftpException propagates.
                    await this.session.InvokeAsync((Func<int>)(() => NativeMethods.libssh2_sftp_unlink_ex(this.sftp, nativeFileName.Pointer, nativeFileName.Length)), this.disposer.Token, this.sftp).ConfigureAwait(false);
                }
                catch (SftpException ex) when (ex.SftpErrorCode == 2)
                {
                }
            }
        }

        public override async Task CreateDirectoryAsync(string path, PosixFileMode mode)
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(Libssh2SftpChannel));
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            using (MarshaledString nativePath = new MarshaledString(path))
            {
                try
                {
                    await this.session.InvokeAsync((Func<int>)(() => NativeMethods.libssh2_sftp_mkdir_ex(this.sftp, nativePath.Pointer, nativePath.Length, mode.OctalValue)), this.disposer.Token, this.sftp).ConfigureAwait(false);
                }
                catch (SftpException ex) when (ex.SftpErrorCode == 2)
                {
                    // Only code 2 is mapped to DirectoryNotFoundException; other failures
                    // propagate as SftpException.
                    throw new DirectoryNotFoundException($"Unable to create directory \"{path}\".", ex);
                }
            }
        }

        public override async Task DeleteDirectoryAsync(string path)
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(Libssh2SftpChannel));
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            using (MarshaledString nativePath = new MarshaledString(path))
            {
                try
                {
                    // As with DeleteFileAsync, code 2 is ignored so removing an absent directory
                    // succeeds.
                    await this.session.InvokeAsync((Func<int>)(() => NativeMethods.libssh2_sftp_rmdir_ex(this.sftp, nativePath.Pointer, nativePath.Length)), this.disposer.Token, this.sftp).ConfigureAwait(false);
                }
                catch (SftpException ex) when (ex.SftpErrorCode == 2)
                {
                }
            }
        }

        public override async Task RenameAsync(
          string sourceFileName,
          string targetFileName,
          bool overwrite)
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(Libssh2SftpChannel));
            if (string.IsNullOrEmpty(sourceFileName))
                throw new ArgumentNullException(nameof(sourceFileName));
            if (string.IsNullOrEmpty(targetFileName))
                throw new ArgumentNullException(nameof(targetFileName));
            // With overwrite, the target is removed first according to its type, as a directory or
            // as a file.
            if (overwrite)
            {
                try
                {
                    // GetFileInfoAsync throws FileNotFoundException when the target is absent; the
                    // empty catch below absorbs that and every other failure of this step, so the
                    // rename is still attempted.
                    SftpFileInfo targetInfo = await this.GetFileInfoAsync(targetFileName).ConfigureAwait(false);
                    if (targetInfo != null)
                    {
                        if (targetInfo.IsDirectory)
                            await this.DeleteDirectoryAsync(targetFileName).ConfigureAwait(false);
                        else
                            await this.DeleteFileAsync(targetFileName).ConfigureAwait(false);
                    }
                }
                catch
                {
                }
            }
            // Both paths stay pinned across the awaited rename; overwrite is also passed to the
            // native call as 1 or 0 in its last argument.
            using (MarshaledString source = new MarshaledString(sourceFileName))
            {
                using (MarshaledString dest = new MarshaledString(targetFileName))
                    await this.session.InvokeAsync((Func<int>)(() => NativeMethods.libssh2_sftp_rename_ex(this.sftp, source.Pointer, source.Length, dest.Pointer, dest.Length, overwrite ? 1 : 0)), this.disposer.Token, this.sftp).ConfigureAwait(false);
            }
        }

        public override async Task<SftpFileInfo> GetFileInfoAsync(string path)
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(Libssh2SftpChannel));
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            // Sized to the native attribute struct for this platform so the stat call writes into
            // a buffer of matching size.
            byte[] attrsData = new byte[Config.IsLinux ? Marshal.SizeOf(typeof(NativeMethods.SFTP_ATTRIBUTES_LINUX)) : Marshal.SizeOf(typeof(NativeMethods.SFTP_ATTRIBUTES))];
            using (MarshaledString nativePath = new MarshaledString(path))
            {
                GCHandle attrsHandle = GCHandle.Alloc(attrsData, GCHandleType.Pinned);
                try
                {
                    try
                    {
                        // The buffer is read only after the awaited stat returns, and the pin is
                        // released in the finally only after that read.
                        await this.session.InvokeAsync((Func<int>)(() => NativeMethods.libssh2_sftp_stat_ex(this.sftp, nativePath.Pointer, nativePath.Length, NativeMethods.LIBSSH2_SFTP_STAT, attrsHandle.AddrOfPinnedObject())), this.disposer.Token, this.sftp).ConfigureAwait(false);
                        unsafe
                        {
                            // Linux results are converted to SFTP_ATTRIBUTES so both branches
                            // build SftpFileInfo from the same type.
                            if (Config.IsLinux)
                                return new SftpFileInfo(path, (NativeMethods.SFTP_ATTRIBUTES)(*(NativeMethods.SFTP_ATTRIBUTES_LINUX*)attrsHandle.AddrOfPinnedObject().ToPointer()));
                            return new SftpFileInfo(path, *(NativeMethods.SFTP_ATTRIBUTES*)attrsHandle.AddrOfPinnedObject().ToPointer());
                        }
                    }
                    catch (SftpException ex) when (ex.SftpErrorCode == 2)
                    {
                        // Code 2 becomes a FileNotFoundException with no message or inner
                        // exception; other SftpExceptions propagate.
                        throw new FileNotFoundException();
                    }
                }
                finally
                {
                    attrsHandle.Free();
                }
            }
        }

        public override async Task SetFileInfoAsync(string path, DateTime? modifiedTime, PosixFileMode? mode)
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(Libssh2SftpChannel));
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            // With neither value given the method returns without any native call.
            if (modifiedTime.HasValue || mode.HasValue)
            {
                // A fresh array starts zeroed, so flags begins empty and only the fields marked
                // below are sent; for example a time with no mode sets only ACMODTIME, and the
                // zero permissions field stays unflagged.
                byte[] attrsData = new byte[Config.IsLinux ? Marshal.SizeOf(typeof(NativeMethods.SFTP_ATTRIBUTES_LINUX)) : Marshal.SizeOf(typeof(NativeMethods.SFTP_ATTRIBUTES))];
                using (MarshaledString nativePath = new MarshaledString(path))
                {
                    GCHandle attrsHandle = GCHandle.Alloc(attrsData, GCHandleType.Pinned);
                    try
                    {
                        unsafe
                        {
                            if (Config.IsLinux)
                            {
                                IntPtr ptr = attrsHandle.AddrOfPinnedObject();
                                NativeMethods.SFTP_ATTRIBUTES_LINUX* pointer = (NativeMethods.SFTP_ATTRIBUTES_LINUX*)ptr.ToPointer();
                                if (modifiedTime.HasValue)
                                {
                                    pointer->flags |= NativeMethods.LIBSSH2_SFTP_ATTR_ACMODTIME;
                                    // Access and modification times are both set to the same Unix
                                    // time, narrowed to uint.
                                    pointer->mtime = pointer->atime = (uint)SftpFileInfo.ToUnixTime(modifiedTime.Value);
                                }
                                if (mode.HasValue)
                                {
                                    pointer->flags |= NativeMethods.LIBSSH2_SFTP_ATTR_PERMISSIONS;
                                    pointer->permissions = (uint)mode.Value.OctalValue;
                                }
                            }
                            else
                            {
                                IntPtr ptr = attrsHandle.AddrOfPinnedObject();
                                // Same steps as the Linux branch, against the other struct layout.
                                NativeMethods.SFTP_ATTRIBUTES* pointer = (NativeMethods.SFTP_ATTRIBUTES*)ptr.ToPointer();
                                if (modifiedTime.HasValue)
                                {
                                    pointer->flags |= NativeMethods.LIBSSH2_SFTP_ATTR_ACMODTIME;
                                    pointer->mtime = pointer->atime = (uint)SftpFileInfo.ToUnixTime(modifiedTime.Value);
                                }
                                if (mode.HasValue)
                                {
                                    pointer->flags |= NativeMethods.LIBSSH2_SFTP_ATTR_PERMISSIONS;
                                    pointer->permissions = (uint)mode.Value.OctalValue;
                                }
                            }
                        }
                        try
                        {
                            // The same stat_ex entry point writes attributes when given
                            // LIBSSH2_SFTP_SETSTAT, sending the pinned buffer built above.
                            await this.session.InvokeAsync((Func<int>)(() => NativeMethods.libssh2_sftp_stat_ex(this.sftp, nativePath.Pointer, nativePath.Length, NativeMethods.LIBSSH2_SFTP_SETSTAT, attrsHandle.AddrOfPinnedObject())), this.disposer.Token, this.sftp).ConfigureAwait(false);
                        }
                        catch (SftpException ex) when (ex.SftpErrorCode == 2)
                        {
                            // Code 2 is reported the same way as in GetFileInfoAsync.
                            throw new FileNotFoundException();
                        }
                    }
                    finally
                    {
                        attrsHandle.Free();
                    }
                }
            }
        }

        internal void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (this.disposed)
                return;
            // Managed streams and the token source are touched only on explicit Dispose; from the
            // finalizer only the native shutdown below runs.
            if (disposing)
            {
                SftpStream[] openStreams;
                // Streams are disposed from a snapshot outside the lock, so a stream's Dispose
                // never runs while the lock is held.
                lock (this.streams)
                    openStreams = this.streams.ToArray();
                foreach (SftpStream sftpStream in openStreams)
                {
                    // Each stream's failure is swallowed so the rest still get disposed.
                    try
                    {
                        sftpStream?.Dispose();
                    }
                    catch
                    {
                    }
                }
                this.streams.Clear();
                // Cancelling before disposing lets any pending session call holding the token
                // observe cancellation.
                this.disposer.Cancel();
                this.disposer.Dispose();
            }
            // Shutdown runs synchronously with a token that is never cancelled, so it goes through
            // even though the disposer was just cancelled.
            this.session.Invoke((Func<int>)(() => NativeMethods.libssh2_sftp_shutdown(this.sftp)), new CancellationToken(), this.sftp);
            // Set only after shutdown returns; if it throws, disposed stays false.
            this.disposed = true;
        }

        /// <summary>
        /// Combines access bits with creation bits; for FileAccess.Write and FileMode.Create the
        /// result is Write | Create | Truncate.
        /// </summary>
        private static NativeMethods.SftpFxf Convert(FileAccess access, FileMode mode)
        {
            NativeMethods.SftpFxf accessFlags = NativeMethods.SftpFxf.Clear;
            // ReadWrite sets both bits through these two independent checks; an access of zero
            // leaves only the mode flags.
            if ((access & FileAccess.Read) != 0)
                accessFlags |= NativeMethods.SftpFxf.Read;
            if ((access & FileAccess.Write) != 0)
                accessFlags |= NativeMethods.SftpFxf.Write;
            NativeMethods.SftpFxf modeFlags;
            switch (mode)
            {
                case FileMode.Open:
                    modeFlags = NativeMethods.SftpFxf.Exists;
                    break;
                // Append also creates the file when it does not exist.
                case FileMode.Append:
                    modeFlags = NativeMethods.SftpFxf.Append | NativeMethods.SftpFxf.Create;
                    break;
                case FileMode.CreateNew:
                    // Exists is LIBSSH2_FXF_EXCL (0x20): with Create the open fails on an existing file.
                    modeFlags = NativeMethods.SftpFxf.Create | NativeMethods.SftpFxf.Exists;
                    break;
                case FileMode.Create:
                    modeFlags = NativeMethods.SftpFxf.Create | NativeMethods.SftpFxf.Truncate;
                    break;
                case FileMode.OpenOrCreate:
                    modeFlags = NativeMethods.SftpFxf.Create;
                    break;
                // FileMode.Truncate and any other value are rejected here.
                default:
                    throw new ArgumentException("Invalid file mode.");
            }
            return accessFlags | modeFlags;
        }
    }
}
