/*
 * Wraps one native libssh2 session over a TCP socket and exposes it as awaitable operations:
 * connecting and authenticating, running remote commands with streamed output, disconnecting, and
 * lazily opening an SFTP channel. The session runs in non-blocking mode, so every native call goes
 * through InvokeAsync, Invoke or InvokeHandle, which funnel into WithSocketAsync or WithSocket.
 * Those retry the call on EAGAIN after waiting on the socket, and turn negative results into
 * SshException or SftpException through HandleError. A single-permit semaphore makes native calls
 * on the session run one at a time. ConnectAsync must complete its handshake before any other
 * call, because that step stores the socket the retry loops wait on.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.Agents.Ssh.Libssh2
{
    internal sealed partial class Libssh2Session : IDisposable
    {
        /// <summary>
        /// Initial receive window, in bytes, requested when ExecuteCommandAsync opens a channel.
        /// </summary>
        private const uint LIBSSH2_CHANNEL_WINDOW_DEFAULT = 2097152u;
        /// <summary>
        /// Maximum packet size, in bytes, requested for the same channel open.
        /// </summary>
        private const uint LIBSSH2_CHANNEL_PACKET_DEFAULT = 32768u;
        /// <summary>
        /// Stream id for a channel's normal data (stdout) in libssh2_channel_read_ex.
        /// </summary>
        private const int SSH_EXTENDED_DATA_NORMAL = 0;
        /// <summary>
        /// Stream id for the channel's extended stderr data.
        /// </summary>
        private const int SSH_EXTENDED_DATA_STDERR = 1;
        private const int LIBSSH2_ERROR_NONE = 0;
        /// <summary>
        /// The "would block" result, which the retry loops handle by waiting on the socket and
        /// calling again; any other negative value goes to HandleError.
        /// </summary>
        private const int LIBSSH2_ERROR_EAGAIN = -37;
        /// <summary>
        /// Result meaning the SFTP server replied with an error status; only then does HandleError
        /// read the SFTP-level code from the sftp handle.
        /// </summary>
        private const int LIBSSH2_ERROR_SFTP_PROTOCOL = -31;
        /// <summary>
        /// Bit in libssh2_session_block_directions meaning the session waits to read; WithSocket
        /// adds the socket to Select's read list.
        /// </summary>
        private const int LIBSSH2_SESSION_BLOCK_INBOUND = 1;
        /// <summary>
        /// Bit meaning the session waits to write; WithSocket adds the socket to Select's write
        /// list.
        /// </summary>
        private const int LIBSSH2_SESSION_BLOCK_OUTBOUND = 2;
        /// <summary>
        /// Select timeout in microseconds (one second), so a wait ends within that time and the
        /// native call is retried even without socket activity.
        /// </summary>
        private const int LIBSSH2_SELECT_TIMEOUT = 1000000;

        /// <summary>
        /// Message text indexed by SFTP status code: HandleError uses libssh2_sftp_last_error as
        /// the position, so entry 2 is "no such file". Codes outside the table keep only libssh2's
        /// own message.
        /// </summary>
        private static readonly string[] SftpErrorCodes = new[]
        {
            "success",
            "end of file",
            "no such file",
            "permission denied",
            "failure",
            "bad message",
            "no connection",
            "connection lost",
            "operation unsupported",
            "invalid handle",
            "no such path",
            "file already exists",
            "filesystem is read-only",
            "no filesystem",
            "no space remaining on filesystem",
            "storage quota exceeded",
            "unknown user or group",
            "file is locked by another process",
            "directory is not empty",
            "file is not a directory",
            "invalid filename",
            "too many links",
            "cannot delete file",
            "invalid parameter",
            "file is a directory",
            "byte range lock conflict",
            "byte range lock refused",
            "file is being deleted",
            "file is corrupt; a filesystem integrity check should be run",
            "could not set file owner",
            "could not set file group",
            "no matching byte range lock",
        };

        /// <summary>
        /// Native session handle from libssh2_session_init_ex; freed once in Dispose, including the
        /// finalizer path.
        /// </summary>
        internal IntPtr session;
        /// <summary>
        /// Set by HandleshakeAsync before the handshake runs, because the retry loops pass it to
        /// Socket.Select whenever a call returns EAGAIN.
        /// </summary>
        internal Socket socket;
        /// <summary>
        /// Created on first access to Sftp; set to null by Dispose after the created channel is
        /// disposed.
        /// </summary>
        private Lazy<Libssh2SftpChannel> sftpChannel;
        /// <summary>
        /// True only after a successful handshake; Disconnect and DisconnectAsync send a disconnect
        /// message only while it is set, and both clear it.
        /// </summary>
        private bool connected;
        private bool disposed;
        /// <summary>
        /// One permit, so only one native call on this session runs at a time; concurrent callers
        /// such as the stdout and stderr readers wait here.
        /// </summary>
        private readonly SemaphoreSlim mutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cancelled in Dispose so pending operations on this session and on its SFTP channel stop
        /// waiting.
        /// </summary>
        private readonly CancellationTokenSource disposer = new CancellationTokenSource();

        private Libssh2Session()
        {
            // Zero pointers select libssh2's default allocators and no user context.
            this.session = NativeMethods.libssh2_session_init_ex(
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero
            );

            // Zero turns off blocking mode, so native calls may return EAGAIN instead of waiting;
            // the WithSocket loops depend on this to wait with cancellation and outside the mutex.
            NativeMethods.libssh2_session_set_blocking(
                this.session,
                0
            );

            // The factory runs on first access to Sftp and opens the channel synchronously; the
            // default Lazy mode runs it at most once even under concurrent access.
            this.sftpChannel = new Lazy<Libssh2SftpChannel>(this.CreateSftpChannel);
        }

        ~Libssh2Session()
        {
            // Finalizer path: only the native session is freed; the managed socket, mutex and SFTP
            // channel are left to their own finalization.
            this.Dispose(false);
        }

        /// <summary>
        /// The first read opens the SFTP subsystem and blocks the caller; after Dispose the backing
        /// Lazy is null, so this returns null.
        /// </summary>
        public SftpChannel Sftp => this.sftpChannel?.Value;

        /// <summary>
        /// Cancelled when the session is disposed; children can link it with their own tokens.
        /// </summary>
        public CancellationToken DisposeToken => this.disposer.Token;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Order matters: TCP connect, SSH handshake, then authentication. A failure at any stage
        /// releases what has been built so far and rethrows the original exception.
        /// </summary>
        public static async Task<Libssh2Session> ConnectAsync(
            SshHostAddress host,
            SshCredentials credentials,
            CancellationToken cancellationToken
        )
        {
            // Both arguments are checked before the socket is created, so nothing needs cleanup
            // when they are null.
            if (host == null)
                throw new ArgumentNullException(nameof(host));
            if (credentials == null)
                throw new ArgumentNullException(nameof(credentials));

            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // Wraps the Begin/EndConnect pair as a Task; the token is not passed to it, so
                // cancellation is observed only after the connect completes.
                await Task.Factory.FromAsync(
                    socket.BeginConnect,
                    socket.EndConnect,
                    host.HostName,
                    host.Port,
                    null
                ).ConfigureAwait(false);

                cancellationToken.ThrowIfCancellationRequested();

                Libssh2Session session = new Libssh2Session();
                try
                {
                    // The credentials object authenticates against this session once the handshake
                    // has set up the transport.
                    await session.HandshakeAsync(socket, cancellationToken).ConfigureAwait(false);
                    await credentials.ValidateAsync(session, cancellationToken).ConfigureAwait(false);
                    return session;
                }
                catch
                {
                    // Disposing the session disconnects it if the handshake succeeded and frees
                    // the native handle.
                    session?.Dispose();
                    throw;
                }
            }
            catch
            {
                // Also covers failures before the handshake stored the socket in the session;
                // disposing an already disposed socket has no effect.
                socket?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The call is not cancellable and runs only while connected; the finally clears the flag
        /// even if sending the message throws, so a second call does nothing.
        /// </summary>
        public async Task DisconnectAsync(string reason)
        {
            if (this.connected)
            {
                try
                {
                    // Both strings must stay marshaled until the native call has completed, hence
                    // the using blocks around the await; the empty string is passed as the
                    // language tag.
                    using (MarshaledString marshaledReason = new MarshaledString(reason))
                    using (MarshaledString marshaledEmpty = new MarshaledString(string.Empty))
                    {
                        await this.InvokeAsync(
                            () => NativeMethods.libssh2_session_disconnect_ex(
                                this.session,
                                NativeMethods.DisconnectReason.ByApplication,
                                marshaledReason.Pointer,
                                marshaledEmpty.Pointer
                            ),
                            default(CancellationToken)
                        ).ConfigureAwait(false);
                    }
                }
                finally
                {
                    this.connected = false;
                }
            }
        }

        /// <summary>
        /// Synchronous twin of DisconnectAsync, used by Dispose, where awaiting is not possible; it
        /// has the same flag handling.
        /// </summary>
        public void Disconnect(string reason)
        {
            if (this.connected)
            {
                try
                {
                    using (MarshaledString marshaledReason = new MarshaledString(reason))
                    using (MarshaledString marshaledEmpty = new MarshaledString(string.Empty))
                    {
                        this.Invoke(
                            () => NativeMethods.libssh2_session_disconnect_ex(
                                this.session,
                                NativeMethods.DisconnectReason.ByApplication,
                                marshaledReason.Pointer,
                                marshaledEmpty.Pointer
                            ),
                            default(CancellationToken)
                        );
                    }
                }
                finally
                {
                    this.connected = false;
                }
            }
        }

        /// <summary>
        /// Opens a "session" channel, sets the environment variables, starts the command with
        /// "exec", then pumps stdout and stderr into the callbacks line by line until both reach
        /// EOF. It returns the remote exit status. The caller's token is linked with the dispose
        /// token, so disposing the session also cancels the command.
        /// </summary>
        public async Task<int> ExecuteCommandAsync(
            string command,
            IReadOnlyDictionary<string, string> environmentVariables,
            Action<string> outputDataReceived,
            Action<string> errorDataReceived,
            CancellationToken cancellationToken
        )
        {
            // A whitespace-only command passes the check in the other overload but is rejected
            // here.
            if (string.IsNullOrWhiteSpace(command))
                throw new ArgumentNullException(nameof(command));

            using (var combined = CancellationTokenSource.CreateLinkedTokenSource(this.disposer.Token, cancellationToken))
            {
                // InvokeHandleAsync treats a null channel pointer as failure and reads the
                // session's last errno, so an EAGAIN during open is retried and other errors
                // throw.
                var channel = await this.InvokeHandleAsync(
                    () => NativeMethods.libssh2_channel_open_ex(
                        this.session,
                        "session",
                        (uint)"session".Length,
                        LIBSSH2_CHANNEL_WINDOW_DEFAULT,
                        LIBSSH2_CHANNEL_PACKET_DEFAULT,
                        IntPtr.Zero,
                        0
                    ),
                    combined.Token
                ).ConfigureAwait(false);
                // From here on the channel exists, so every exit path, including cancellation and
                // native errors, reaches the finally that frees it.
                try
                {
                    combined.Token.ThrowIfCancellationRequested();

                    // Each variable is sent as its own request, in dictionary order; a null value
                    // is sent as an empty string.
                    if (environmentVariables != null)
                    {
                        foreach (var environmentVariable in environmentVariables)
                        {
                            using (MarshaledString name = new MarshaledString(environmentVariable.Key))
                            using (MarshaledString value = new MarshaledString(environmentVariable.Value ?? string.Empty))
                            {
                                await this.InvokeAsync(
                                    () => NativeMethods.libssh2_channel_setenv_ex(
                                        channel,
                                        name.Pointer,
                                        name.Length,
                                        value.Pointer,
                                        value.Length
                                    ),
                                    combined.Token
                                ).ConfigureAwait(false);
                            }
                        }
                    }

                    combined.Token.ThrowIfCancellationRequested();

                    using (MarshaledString commandValue = new MarshaledString(command))
                    {
                        // The command is started only after every setenv request has succeeded.
                        await this.InvokeAsync(
                            () => NativeMethods.libssh2_channel_process_startup(
                                channel,
                                "exec",
                                (uint)"exec".Length,
                                commandValue.Pointer,
                                commandValue.Length
                            ),
                            combined.Token
                        ).ConfigureAwait(false);

                        // Both readers run concurrently, so neither stream's unread data can stall
                        // the other; their native reads still alternate through the shared mutex.
                        Task copyOutput = this.CopyChannelStreamAsync(channel, SSH_EXTENDED_DATA_NORMAL, outputDataReceived, combined.Token);
                        Task copyError = this.CopyChannelStreamAsync(channel, SSH_EXTENDED_DATA_STDERR, errorDataReceived, combined.Token);

                        // If either reader throws or is cancelled, WhenAll throws, and the wait
                        // for the channel to close is skipped.
                        await Task.WhenAll(copyOutput, copyError).ConfigureAwait(false);

                        // The exit status arrives after EOF; it is only certain once the server closed the channel.
                        await this.InvokeAsync(() => NativeMethods.libssh2_channel_wait_closed(channel), combined.Token).ConfigureAwait(false);
                        return NativeMethods.libssh2_channel_get_exit_status(channel);
                    }
                }
                finally
                {
                    // It appears that there's no non-blocking way to force close a channel,
                    // so always attempt to free it even if canceled.
                    if (channel != IntPtr.Zero)
                    {
                        // Uses the dispose token instead of the caller's, so a cancelled command
                        // still frees its channel unless the whole session is being disposed.
                        await this.InvokeAsync(() => NativeMethods.libssh2_channel_free(channel), this.disposer.Token).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload that buffers every output and error line in lists and returns them
        /// together with the exit status.
        /// </summary>
        public async Task<SshCommandResult> ExecuteCommandAsync(
            string command,
            IReadOnlyDictionary<string, string> environmentVariables = null,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            if (string.IsNullOrEmpty(command))
                throw new ArgumentNullException(nameof(command));

            var output = new List<string>();
            var error = new List<string>();
            return new SshCommandResult(
                await this.ExecuteCommandAsync(
                    command,
                    environmentVariables,
                    (s) => output.Add(s),
                    (s) => error.Add(s),
                    cancellationToken
                ).ConfigureAwait(false),
                output,
                error
            );
        }

        /// <summary>
        /// Reads one channel stream in 8 KB chunks into unmanaged memory and feeds the bytes to a
        /// UTF-8 LineDecoder, which reports text through dataReceived. It ends when a read returns
        /// no data and libssh2 reports EOF on the channel.
        /// </summary>
        internal async Task CopyChannelStreamAsync(
            IntPtr channel,
            int stream,
            Action<string> dataReceived,
            CancellationToken cancellationToken
        )
        {
            // Native memory lets libssh2 write into the buffer without pinning a managed array
            // across awaits; the finally frees it on every exit.
            IntPtr buffer = Marshal.AllocHGlobal(8192);
            try
            {
                var length = 0;
                var decoder = new LineDecoder(dataReceived, Encoding.UTF8);
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // EAGAIN is absorbed inside InvokeAsync, which waits on the socket and
                    // retries. A result reaching here is therefore the byte count, or zero when
                    // this stream has nothing more right now.
                    length = await this.InvokeAsync(
                        () => NativeMethods.libssh2_channel_read_ex(
                            channel,
                            stream,
                            buffer,
                            (IntPtr)8192 // size_t
                        ),
                        cancellationToken
                    ).ConfigureAwait(false);

                    decoder.Write(buffer, length);

                    // No bytes came back: either the channel is at EOF or only the other stream
                    // has pending data, so the loop polls instead of stopping.
                    if (length <= 0)
                    {
                        // A synchronous call is enough here because libssh2_channel_eof only
                        // inspects channel state.
                        var eof = this.Invoke(
                            () => NativeMethods.libssh2_channel_eof(
                                channel
                            ),
                            cancellationToken
                        );
                        if (eof != 0)
                        {
                            break;
                        }

                        // The other stream's data is still queued: let its reader have the thread
                        // instead of spinning (a spin can starve it on a small thread pool).
                        await Task.Delay(1, cancellationToken).ConfigureAwait(false);
                    }
                }

                // Emits any last partial line that had no line terminator, after EOF.
                decoder.Flush();
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Authenticates with a user name and password. The password is copied from the
        /// SecureString straight into native memory, so it never exists as a managed string, and is
        /// zeroed when freed.
        /// </summary>
        internal async Task ValidateCredentialsAsync(
            SshPasswordCredentials credentials,
            CancellationToken cancellationToken
        )
        {
            using (MarshaledString marshaledUserName = new MarshaledString(credentials.UserName))
            {
                // Allowing the password to exist freely in managed memory could
                // potentially leak it, so marshal it directly using the ANSI version of
                // the SecureString API. It would be preferable to do the same thing for
                // the username, but it's the 'managed' interface to libssh2, so that's
                // not possible.
                IntPtr marshaledPassword = Marshal.SecureStringToGlobalAllocAnsi(credentials.Password);
                try
                {
                    // libssh2 takes the length in bytes of the converted buffer, not in characters.
                    int passwordLength = 0;
                    // The ANSI buffer is null-terminated, so counting bytes up to the terminator
                    // gives the length libssh2 needs; for "abc" this gives 3.
                    while (Marshal.ReadByte(marshaledPassword, passwordLength) != 0)
                        passwordLength++;

                    await this.InvokeAsync(
                        () => NativeMethods.libssh2_userauth_password_ex(
                            this.session,
                            marshaledUserName.Pointer,
                            marshaledUserName.Length,
                            marshaledPassword,
                            (uint)passwordLength,
                            IntPtr.Zero
                        ),
                        cancellationToken
                    ).ConfigureAwait(false);
                }
                finally
                {
                    // Runs even when authentication throws or is cancelled, so the native password
                    // copy is always wiped.
                    Marshal.ZeroFreeGlobalAllocAnsi(marshaledPassword);
                }
            }
        }

        /// <summary>
        /// Authenticates with an in-memory private key, passing zero for the public key so libssh2
        /// works without a separate public key. The optional passphrase goes through a native
        /// buffer that is zeroed afterwards.
        /// </summary>
        internal async Task ValidateCredentialsAsync(
            SshPrivateKeyCredentials credentials,
            CancellationToken cancellationToken
        )
        {
            using (MarshaledString marshaledUserName = new MarshaledString(credentials.UserName))
            {
                // Nullable so the finally can tell whether the pin was ever taken, because Alloc
                // may throw before assignment.
                GCHandle? privateKeyHandle = null;
                IntPtr passphraseHandle = IntPtr.Zero;
                try
                {
                    // Pinning stops the garbage collector from moving the key array while the
                    // native call, which may be retried across awaits, holds its address.
                    privateKeyHandle = GCHandle.Alloc(credentials.PrivateKey, GCHandleType.Pinned);
                    // Without a passphrase, IntPtr.Zero is passed as the passphrase argument.
                    if (credentials.Passphrase != null)
                    {
                        // Allowing the passphrase to exist freely in managed memory could
                        // potentially leak it, so marshal it directly using the ANSI version of
                        // the SecureString API. It would be preferable to do the same thing for
                        // the username, but it's the 'managed' interface to libssh2, so that's
                        // not possible.
                        passphraseHandle = Marshal.SecureStringToGlobalAllocAnsi(credentials.Passphrase);
                    }

                    await this.InvokeAsync(
                        () => NativeMethods.libssh2_userauth_publickey_frommemory(
                            this.session,
                            marshaledUserName.Pointer,
                            (IntPtr)marshaledUserName.Length, // size_t
                            IntPtr.Zero, // null
                            IntPtr.Zero, // null
                            privateKeyHandle.Value.AddrOfPinnedObject(),
                            (IntPtr)credentials.PrivateKey.Length, // size_t
                            passphraseHandle
                        ),
                        cancellationToken
                    ).ConfigureAwait(false);
                }
                finally
                {
                    // Unpins the key array and wipes the passphrase copy whether authentication
                    // succeeded or not.
                    if (privateKeyHandle != null)
                        privateKeyHandle.Value.Free();

                    if (passphraseHandle != IntPtr.Zero)
                        Marshal.ZeroFreeGlobalAllocAnsi(passphraseHandle);
                }
            }
        }

        /// <summary>
        /// For calls returning an int status: the value itself is the error code, and negative
        /// values go to HandleError. The optional sftp handle only enriches SFTP error messages.
        /// </summary>
        internal Task<int> InvokeAsync(Func<int> func, CancellationToken cancellationToken, IntPtr sftp = default(IntPtr)) => this.WithSocketAsync(func, (res) => res, sftp, cancellationToken);

        /// <summary>
        /// For calls returning a size or status as a pointer-sized value, such as a channel read;
        /// it is narrowed to int to check for EAGAIN and errors.
        /// </summary>
        internal Task<IntPtr> InvokeAsync(Func<IntPtr> func, CancellationToken cancellationToken, IntPtr sftp = default(IntPtr)) => this.WithSocketAsync(func, (res) => res.ToInt32(), sftp, cancellationToken);

        /// <summary>
        /// For calls returning a handle: a null pointer means failure and the real code comes from
        /// the session's last errno, so EAGAIN from an open is retried.
        /// </summary>
        internal Task<IntPtr> InvokeHandleAsync(Func<IntPtr> func, CancellationToken cancellationToken, IntPtr sftp = default(IntPtr)) => this.WithSocketAsync(func, (ptr) => ptr == IntPtr.Zero ? NativeMethods.libssh2_session_last_errno(this.session) : LIBSSH2_ERROR_NONE, sftp, cancellationToken);

        /// <summary>
        /// Blocking counterparts of the async helpers, for callers such as Dispose and the Lazy
        /// factory, which cannot await.
        /// </summary>
        internal int Invoke(Func<int> func, CancellationToken cancellationToken, IntPtr sftp = default(IntPtr)) => this.WithSocket(func, (res) => res, sftp, cancellationToken);

        internal IntPtr Invoke(Func<IntPtr> func, CancellationToken cancellationToken, IntPtr sftp = default(IntPtr)) => this.WithSocket(func, (res) => res.ToInt32(), sftp, cancellationToken);

        internal IntPtr InvokeHandle(Func<IntPtr> func, CancellationToken cancellationToken, IntPtr sftp = default(IntPtr)) => this.WithSocket(func, (ptr) => ptr == IntPtr.Zero ? NativeMethods.libssh2_session_last_errno(this.session) : LIBSSH2_ERROR_NONE, sftp, cancellationToken);

        /// <summary>
        /// Tears down in dependency order: the SFTP channel first, because it needs the live
        /// session, then cancellation of pending work, then an orderly disconnect, then the native
        /// session. The socket and mutex come last, since the disconnect still uses both. The
        /// disposed flag makes repeated calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Only try to disconnect if we haven't already been disposed.
            // This ensures we won't try disconnecting twice if some idiot
            // calls Dispose twice.
            if (!this.disposed)
            {
                // If disposing is false, then we were called from the finalizer and only
                // unmanaged resources should be disposed of here.
                if (disposing)
                {
                    // Dispose of the SftpChannel
                    if (this.sftpChannel != null && this.sftpChannel.IsValueCreated)
                    {
                        // Only a channel that was actually created is disposed; reading Value here
                        // otherwise would open a new channel during teardown.
                        this.sftpChannel.Value.Dispose();
                        this.sftpChannel = null;
                    }

                    // Cancel all outstanding operations on this session and its children
                    this.disposer.Cancel();
                    // Disconnect below passes its own default token, so it still works after this
                    // source is disposed.
                    this.disposer.Dispose();

                    // Attempt to shut down this session in an orderly fashion
                    try
                    {
                        // Disconnect waits on the mutex, so it runs before the mutex is disposed
                        // further down.
                        this.Disconnect("Normal disconnect");
                    }
                    catch { /* if this fails, there's nothing we can do, so just dispose silently */ }
                }

                // We have to let libssh2 do its own cleanup regardless of disposing,
                // since the session handle is dead as soon as we exit this method,
                // and there's nothing we can do about that.
                if (this.session != IntPtr.Zero)
                {
                    // Runs on both paths, because nothing else frees the native handle.
                    NativeMethods.libssh2_session_free(this.session);
                }

                if (disposing)
                {
                    this.socket?.Dispose();
                    this.mutex.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Retry loop for one native call in non-blocking mode. The mutex is held while the call
        /// runs and, on a final result, while HandleError reads the session's last error, so that
        /// error text belongs to this call. On EAGAIN the mutex is released during the socket wait
        /// so other callers can proceed, then the call is repeated.
        /// </summary>
        private async Task<T> WithSocketAsync<T>(
            Func<T> run,
            Func<T, int> getError,
            IntPtr sftp,
            CancellationToken cancellationToken
        )
        {
            T result;
            int error;
            while (true)
            {
                // Cancellation while waiting for the permit throws before the permit is taken, so
                // nothing needs releasing.
                await this.mutex.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    // The native call runs on a pool thread; the token only stops it from
                    // starting, because a native call already running finishes.
                    result = await Task.Run(() => run(), cancellationToken).ConfigureAwait(false);
                    error = getError(result);
                }
                catch
                {
                    // On an exception the permit has to be released here, because the code after
                    // the loop, which normally releases it, is skipped.
                    this.mutex.Release();
                    throw;
                }

                // Any result other than EAGAIN leaves the loop still holding the permit, which the
                // finally after the loop releases.
                if (error != LIBSSH2_ERROR_EAGAIN)
                    break;

                int directions;
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The block directions are read under the mutex, right after the EAGAIN, so
                    // they describe what this call was waiting for.
                    directions = NativeMethods.libssh2_session_block_directions(this.session);
                }
                finally
                {
                    this.mutex.Release();
                }

                if (directions == 0)
                {
                    // Not sure why this is needed, but the C example enforces it
                    await Task.Delay(5, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    // Block until the socket is ready for reading or writing, but only use the
                    // 'file descriptor sets' if it was specified in the directions from libssh2,
                    // since sending an empty list to Select() is an error.
                    var checkRead = new List<Socket>(1);
                    var checkWrite = new List<Socket>(1);

                    if ((directions & LIBSSH2_SESSION_BLOCK_INBOUND) != 0)
                        checkRead.Add(this.socket);
                    if ((directions & LIBSSH2_SESSION_BLOCK_OUTBOUND) != 0)
                        checkWrite.Add(this.socket);

                    // Select waits at most one second; the loop retries either way, so a timeout
                    // just causes another attempt.
                    await Task.Run(
                        () => Socket.Select(
                            checkRead,
                            checkWrite,
                            null,
                            LIBSSH2_SELECT_TIMEOUT // microseconds
                        ),
                        cancellationToken
                    ).ConfigureAwait(false);
                }
            }

            try
            {
                // Throws for negative results; the finally releases the permit whether or not an
                // exception escapes.
                this.HandleError(error, sftp);
            }
            finally
            {
                this.mutex.Release();
            }

            return result;
        }

        /// <summary>
        /// Same flow as WithSocketAsync, but blocking the calling thread for the mutex, the call
        /// and the socket wait.
        /// </summary>
        private T WithSocket<T>(
            Func<T> run,
            Func<T, int> getError,
            IntPtr sftp,
            CancellationToken cancellationToken
        )
        {
            T result;
            int error;
            while (true)
            {
                // Wait with a token throws OperationCanceledException without taking the permit
                // when cancelled.
                this.mutex.Wait(cancellationToken);
                try
                {
                    result = run();
                    error = getError(result);
                }
                catch
                {
                    this.mutex.Release();
                    throw;
                }

                if (error != LIBSSH2_ERROR_EAGAIN)
                    break;

                int directions;
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    directions = NativeMethods.libssh2_session_block_directions(this.session);
                }
                finally
                {
                    this.mutex.Release();
                }

                if (directions == 0)
                {
                    // Not sure why this is needed, but the C example enforces it
                    Thread.Sleep(5);
                }
                else
                {
                    // Block until the socket is ready for reading or writing, but only use the
                    // 'file descriptor sets' if it was specified in the directions from libssh2,
                    // since sending an empty list to Select() is an error.
                    var checkRead = new List<Socket>(1);
                    var checkWrite = new List<Socket>(1);

                    if ((directions & LIBSSH2_SESSION_BLOCK_INBOUND) != 0)
                        checkRead.Add(this.socket);
                    if ((directions & LIBSSH2_SESSION_BLOCK_OUTBOUND) != 0)
                        checkWrite.Add(this.socket);

                    // Runs on the calling thread, so a blocked call can hold that thread for up to
                    // a second per retry.
                    Socket.Select(checkRead, checkWrite, null, LIBSSH2_SELECT_TIMEOUT /* microseconds */);
                }
            }

            try
            {
                this.HandleError(error, sftp);
            }
            finally
            {
                this.mutex.Release();
            }

            return result;
        }

        /// <summary>
        /// Converts a negative libssh2 result into an exception using the session's last error
        /// text. For SFTP protocol errors it adds the server's status message, so code 2 yields
        /// "&lt;libssh2 text&gt; (no such file)". Exceptions are raised only when libssh2 supplies
        /// a message pointer.
        /// </summary>
        private void HandleError(int res, IntPtr sftp)
        {
            if (res < 0)
            {
                int? sftpError = null;
                // The SFTP status is only available from a live sftp handle; callers that pass
                // none leave sftpError null, which later becomes code 0.
                if (res == LIBSSH2_ERROR_SFTP_PROTOCOL && sftp != IntPtr.Zero)
                {
                    sftpError = (int)NativeMethods.libssh2_sftp_last_error(sftp);
                }

                IntPtr errorMessagePtr;
                int errorMessageLength;
                // The final 0 asks libssh2 not to hand over ownership of the message buffer, so
                // the string is copied and the pointer is never freed here.
                NativeMethods.libssh2_session_last_error(this.session, out errorMessagePtr, out errorMessageLength, 0);
                if (errorMessagePtr != IntPtr.Zero)
                {
                    var errorMessage = Marshal.PtrToStringAnsi(errorMessagePtr, errorMessageLength);

                    if (res == LIBSSH2_ERROR_SFTP_PROTOCOL)
                    {
                        // An out-of-range status, for example 40, keeps libssh2's text and still
                        // carries 40 as the exception code.
                        if (sftpError.HasValue && sftpError >= 0 && sftpError < SftpErrorCodes.Length)
                        {
                            var message = SftpErrorCodes[sftpError.Value];
                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                errorMessage = message;
                            }
                            else
                            {
                                errorMessage = string.Concat(errorMessage, " (", message, ")");
                            }
                        }
                        else if (sftp == IntPtr.Zero)
                        {
                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                errorMessage = "[internal error: no sftp context]";
                            }
                            else
                            {
                                errorMessage += " [internal error: no sftp context]";
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            throw new SftpException(sftpError.GetValueOrDefault(), errorMessage);
                        }
                        else
                        {
                            throw new SftpException(sftpError.GetValueOrDefault());
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            throw new SshException(res, errorMessage);
                        }
                        else
                        {
                            throw new SshException(res);
                        }
                    }
                }
            }
        }

        private Libssh2SftpChannel CreateSftpChannel()
        {
            // Synchronous because Lazy's factory cannot await. The dispose token lets disposal
            // abort a pending init; a null handle becomes an exception through InvokeHandle.
            var sftpPtr = this.InvokeHandle(() => NativeMethods.libssh2_sftp_init(this.session), this.disposer.Token);
            return new Libssh2SftpChannel(sftpPtr, this);
        }

        private async Task HandshakeAsync(
            Socket socket,
            CancellationToken cancellationToken
        )
        {
            // Stored before the handshake because its EAGAIN retries use this.socket in Select,
            // and Dispose later disposes it.
            this.socket = socket;

            await this.InvokeAsync(
                () => NativeMethods.libssh2_session_handshake(
                    this.session,
                    socket.Handle
                ),
                cancellationToken
            ).ConfigureAwait(false);
            // Set only after the handshake succeeded, so a failed connect never sends a disconnect
            // message.
            this.connected = true;
        }
    }
}
