using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents.Ssh.Libssh2;

namespace Privobex.Agents.Ssh
{
    /// <summary>
    /// Encapsulates a process running on a remote computer connected to via SSH.
    /// </summary>
    internal sealed class SshProcess : IRemoteProcess
    {
        private readonly CancellationTokenSource cancelSource = new CancellationTokenSource();
        private readonly Libssh2Session session;
        private readonly RemoteProcessStartInfo startInfo;
        private readonly TaskCompletionSource<int> pidCompletionSource = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly object pidLock = new object();
        private SshWriter inputWriter;
        private IntPtr channel;
        private Task allDataReceived;
        private Task processExited;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="SshProcess"/> class.
        /// </summary>
        /// <param name="startInfo">The remote process configuration.</param>
        /// <param name="session">The connected SSH session.</param>
        public SshProcess(RemoteProcessStartInfo startInfo, Libssh2Session session)
        {
            this.session = session;
            this.startInfo = startInfo;
        }

        /// <summary>
        /// Occurs when a data is available from the standard output stream of the process.
        /// </summary>
        public event EventHandler<ProcessDataReceivedEventArgs> OutputDataReceived;
        /// <summary>
        /// Occurs when a data is available from the standard error stream of the process.
        /// </summary>
        public event EventHandler<ProcessDataReceivedEventArgs> ErrorDataReceived;
        /// <summary>
        /// Occurs when this instance of <see cref="IRemoteProcess"/> exits on the remote system.
        /// </summary>
        public event EventHandler Exited;
        /// <summary>
        /// Gets the exit code.
        /// </summary>
        public int? ExitCode { get; private set; }
        /// <summary>
        /// Gets a value indicating whether the remote process has exited.
        /// </summary>
        private bool HasExited => this.processExited?.IsCompleted ?? false;
        /// <summary>
        /// Gets a value indicating whether the remote process that has been asynchronously started.
        /// </summary>
        private bool HasStarted => this.processExited != null;
        /// <summary>
        /// Gets the <see cref="System.IO.TextWriter"/> use for writing data to the standard input stream.
        /// </summary>
        public TextWriter StandardInput => this.inputWriter ?? TextWriter.Null;

        /// <summary>
        /// Waits for the end of the remote process.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> used to cancel this request. Note that cancelling this token does not kill the process in any way.</param>
        /// <returns>
        /// A <see cref="Task"/> tracking execution of this method.
        /// </returns>
        public async Task WaitAsync(CancellationToken cancellationToken)
        {
            if (!this.HasStarted)
                throw new InvalidOperationException("The process has not been started.");

            /*
             * CancellationToken.Register can lead to deadlocks if the object was disposed in another
             * thread, according to the docs; need TaskCompletionSource to avoid that. Source is different
             * CancellationToken here because cancelling the token should not kill the process.
             */

            var tcs = new TaskCompletionSource<object>();
            using (cancellationToken.Register(() => tcs.TrySetResult(null)))
            {
                try
                {
                    await Task.WhenAny(tcs.Task, this.processExited).ConfigureAwait(false);
                }
                catch
                {
                }
            }

            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Waits for the end of the remote process.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> used to cancel this blocking call. Note that cancelling this token does not kill the process in any way.</param>
        public void Wait(CancellationToken cancellationToken)
        {
            if (!this.HasStarted)
                throw new InvalidOperationException("The process has not been started.");

            var tcs = new TaskCompletionSource<object>();
            using (cancellationToken.Register(() => tcs.TrySetResult(null)))
            {
                try
                {
                    Task.WhenAny(tcs.Task, this.processExited).Wait();
                }
                catch
                {
                }
            }

            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing,
        /// or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (!this.disposed)
            {
                this.cancelSource.Cancel();
                try
                {
                    this.processExited?.Wait();
                }
                catch
                {
                }

                if (this.channel != IntPtr.Zero)
                {
                    this.session.Invoke(() => NativeMethods.libssh2_channel_free(this.channel), this.session.DisposeToken, IntPtr.Zero);
                    this.channel = IntPtr.Zero;
                }

                this.cancelSource.Dispose();
                this.disposed = true;
            }
        }
        /// <summary>
        /// Immediately kills the process without blocking.
        /// </summary>
        public void Terminate()
        {
            this.TerminateAsync(default).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Immediately starts the command or executable without blocking.
        /// </summary>
        public void Start()
        {
            if (this.HasStarted)
                throw new InvalidOperationException();

            this.StartInternalAsync(default).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Immediately starts the command or executable without blocking.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> used to cancel this call.</param>
        /// <returns>
        /// A <see cref="Task"/> representing execution of the method.
        /// </returns>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            if (this.HasStarted)
                throw new InvalidOperationException();

            return this.StartInternalAsync(cancellationToken);
        }
        /// <summary>
        /// Immediately kills the process without blocking.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>
        /// A <see cref="Task"/> representing execution of the method.
        /// </returns>
        public async Task TerminateAsync(CancellationToken cancellationToken)
        {
            if (this.HasStarted && !this.HasExited)
            {
                var pid = await this.pidCompletionSource.Task.ConfigureAwait(false);
                await this.session.ExecuteCommandAsync($"kill -9 {pid}", null, cancellationToken).ConfigureAwait(false);
            }
        }

        private static string EscapeQuoted(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("$", "\\$").Replace("`", "\\`").Replace("'", "'\\''");
        }

        private string GetCommandText()
        {
            // Ugly hack to get around libssh2_channel_shell_request not supporting the encoding of working directory and other environment variables.
            // This is also the easiest way to ensure we get the PID of the process.
            // We use exec to replace the shell so that we don't end up with another parent shell process after this one ends.
            var sb = new StringBuilder("sh -c 'echo PID:$$; ");
            if (!string.IsNullOrEmpty(startInfo.WorkingDirectory))
            {
                sb.Append("cd \"");
                sb.Append(EscapeQuoted(startInfo.WorkingDirectory));
                sb.Append("\"; ");
            }
            
            sb.Append("exec \"");
            sb.Append(EscapeQuoted(startInfo.FileName));
            sb.Append("\" ");

            if (!string.IsNullOrEmpty(startInfo.Arguments))
            {
                sb.Append(startInfo.Arguments.Replace("'", "'\\''"));
            }

            sb.Append('\'');
            return sb.ToString();
        }

        private async Task StartInternalAsync(CancellationToken cancellationToken)
        {
            using (var combinedCancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, this.session.DisposeToken))
            {
                this.channel = await this.session.InvokeHandleAsync(() => NativeMethods.libssh2_channel_open_ex(this.session.session, "session", (uint)"session".Length, NativeMethods.CHANNEL_WINDOW_DEFAULT, NativeMethods.CHANNEL_PACKET_DEFAULT, IntPtr.Zero, 0u), combinedCancel.Token, IntPtr.Zero).ConfigureAwait(false);
                try
                {
                    combinedCancel.Token.ThrowIfCancellationRequested();
                    if (startInfo.EnvironmentVariables != null)
                    {
                        foreach (var env in startInfo.EnvironmentVariables)
                        {
                            using (var name = new MarshaledString(env.Key))
                            using (var value = new MarshaledString(env.Value ?? string.Empty))
                            {
                                await this.session.InvokeAsync(() => NativeMethods.libssh2_channel_setenv_ex(this.channel, name.Pointer, name.Length, value.Pointer, value.Length), combinedCancel.Token, IntPtr.Zero).ConfigureAwait(false);
                            }
                        }
                    }

                    combinedCancel.Token.ThrowIfCancellationRequested();
                    using (var command = new MarshaledString(this.GetCommandText()))
                    {
                        await this.session.InvokeAsync(() => NativeMethods.libssh2_channel_process_startup(this.channel, "exec", (uint)"exec".Length, command.Pointer, command.Length), combinedCancel.Token , IntPtr.Zero).ConfigureAwait(false);

                        var copyOut = Task.Run(() => this.session.CopyChannelStreamAsync(this.channel, 0, text => this.HandleOutputDataReceived(text), this.cancelSource.Token));
                        var copyError = Task.Run(() => this.session.CopyChannelStreamAsync(this.channel, 1, text => this.HandleErrorDataReceived(text), this.cancelSource.Token));
                        this.allDataReceived = Task.WhenAll(copyOut, copyError);
                        this.processExited = this.allDataReceived.ContinueWith(this.HandleProcessExited);

                        if (startInfo.RedirectStandardInput)
                        {
                            this.inputWriter = new SshWriter(this);
                        }

                        await this.pidCompletionSource.Task.ConfigureAwait(false);
                    }
                }
                catch
                {
                    if (this.channel != IntPtr.Zero)
                    {
                        await this.session.InvokeAsync(() => NativeMethods.libssh2_channel_free(this.channel), this.session.DisposeToken, IntPtr.Zero).ConfigureAwait(false);
                    }
                    this.channel = IntPtr.Zero;
                    this.allDataReceived = null;
                    this.processExited = null;
                    throw;
                }
            }
        }

        private void HandleOutputDataReceived(string text)
        {
            if (text != null && text.StartsWith("PID:") && int.TryParse(text.Substring("PID:".Length), out var pid))
            {
                lock (this.pidLock)
                {
                    if (!this.pidCompletionSource.Task.IsCompleted)
                    {
                        this.pidCompletionSource.TrySetResult(pid);
                        return;
                    }
                }
            }
            this.OutputDataReceived?.Invoke(this, new ProcessDataReceivedEventArgs(text));
        }
        private void HandleErrorDataReceived(string text)
        {
            this.ErrorDataReceived?.Invoke(this, new ProcessDataReceivedEventArgs(text));
        }
        private void HandleProcessExited(Task outputTask)
        {
            // This can happen if the process ends without ever printing output (i.e. when starting the sh -c 'echo ...')
            lock (this.pidLock)
            {
                if (!this.pidCompletionSource.Task.IsCompleted)
                {
                    this.pidCompletionSource.TrySetCanceled();
                }
            }

            if (this.channel != IntPtr.Zero)
            {
                // The exit status arrives after EOF; it is only certain once the server closed the channel.
                if (outputTask.Status == TaskStatus.RanToCompletion)
                    this.session.Invoke(() => NativeMethods.libssh2_channel_wait_closed(this.channel), this.session.DisposeToken, IntPtr.Zero);
                this.ExitCode = NativeMethods.libssh2_channel_get_exit_status(this.channel);
            }
            else
            {
                this.ExitCode = -1;
            }
            this.Exited?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Implements a <see cref="TextWriter"/> for the standard input stream of the process.
        /// </summary>
        private sealed class SshWriter : TextWriter
        {
            private readonly SshProcess process;
            private bool disposed;

            public SshWriter(SshProcess process)
            {
                this.process = process;
            }

            /// <summary>
            /// Gets the character encoding in which the output is written.
            /// </summary>
            public override Encoding Encoding => PrivobexLib.UTF8Encoding;

            /// <summary>
            /// Synchronously writes a character to the channel's input stream.
            /// </summary>
            /// <param name="value">The character to write to the text stream.</param>
            public override void Write(char value)
            {
                this.Write(value.ToString());
            }
            /// <summary>
            /// Synchronously writes a character array to the channel's input stream.
            /// </summary>
            /// <param name="buffer">A character array containing the data to write.</param>
            /// <param name="index">The character position in the buffer at which to begin retrieving data.</param>
            /// <param name="count">The number of characters to write.</param>
            public override void Write(char[] buffer, int index, int count)
            {
                this.Write(new string(buffer, index, count));
            }
            /// <summary>
            /// Synchronously writes a string to the channel's input stream.
            /// </summary>
            /// <param name="value">The string to write.</param>
            /// <exception cref="ObjectDisposedException">This writer has been disposed.</exception>
            public override void Write(string value)
            {
                if (this.disposed)
                    throw new ObjectDisposedException("SshWriter");

                if (!string.IsNullOrEmpty(value))
                {
                    using (var buffer = new MarshaledString(value))
                    {
                        this.Write(buffer.Pointer, buffer.Length);
                    }
                }
            }

            /// <summary>
            /// Asynchronously writes a character to the channel's input stream.
            /// </summary>
            /// <param name="value">The character to write to the text stream.</param>
            public override Task WriteAsync(char value)
            {
                return this.WriteAsync(value.ToString());
            }
            /// <summary>
            /// Asynchronously writes a character array to the channel's input stream.
            /// </summary>
            /// <param name="buffer">A character array containing the data to write.</param>
            /// <param name="index">The character position in the buffer at which to begin retrieving data.</param>
            /// <param name="count">The number of characters to write.</param>
            public override Task WriteAsync(char[] buffer, int index, int count)
            {
                return this.WriteAsync(new string(buffer, index, count));
            }
            /// <summary>
            /// Asynchronously writes a string to the channel's input stream.
            /// </summary>
            /// <param name="value">The string to write.</param>
            /// <exception cref="ObjectDisposedException">This writer has been disposed.</exception>
            public override async Task WriteAsync(string value)
            {
                if (this.disposed)
                    throw new ObjectDisposedException("SshWriter");

                if (!string.IsNullOrEmpty(value))
                {
                    using (var buffer = new MarshaledString(value))
                    {
                        await this.WriteAsync(buffer.Pointer, buffer.Length).ConfigureAwait(false);
                    }
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (!this.disposed)
                {
                    if (disposing)
                    {
                        this.process.session.Invoke(() => NativeMethods.libssh2_channel_send_eof(this.process.channel), this.process.session.DisposeToken, IntPtr.Zero);
                    }

                    this.disposed = true;
                }
                base.Dispose(disposing);
            }

            private void Write(IntPtr buffer, uint length)
            {
                this.process.session.Invoke(() => NativeMethods.libssh2_channel_write_ex(this.process.channel, 0, buffer, new IntPtr(length)), this.process.session.DisposeToken, IntPtr.Zero);
            }
            private Task WriteAsync(IntPtr buffer, uint length)
            {
                return this.process.session.InvokeAsync(() => NativeMethods.libssh2_channel_write_ex(this.process.channel, 0, buffer, new IntPtr(length)), this.process.session.DisposeToken , IntPtr.Zero);
            }
        }
    }
}
