/*
 * Runs a program on the local machine with standard output and error redirected. Output is
 * reported as one event per line or, when an output file name is given, standard output is copied
 * verbatim into that file while standard error still goes to events. Start opens the file, arms an
 * exit signal, launches the process and starts a background reader whose task is exposed as Task.
 * That task raises Exited only after both streams are drained and the process has ended. Members
 * that need a started process throw before Start, and stateLock serializes them against Start and
 * Kill.
 */
namespace Privobex.Agents
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using Privobex.IO;

    public sealed partial class LocalProcess : IRemoteProcess, IDisposable
    {
        private Process process;
        /// <summary>
        /// Set only after Process.Start returns, so a failed launch leaves it false and the getters
        /// keep treating the process as not started.
        /// </summary>
        private bool started;
        private bool disposed;
        /// <summary>
        /// Completed from the Process.Exited event. The reader waits on it together with both
        /// streams, because the streams can close before the exit is reported or after it.
        /// </summary>
        private TaskCompletionSource<object> processExited;
        /// <summary>
        /// Non-null only when an output file was opened. It then decides that standard output is
        /// copied to the file instead of raised as events.
        /// </summary>
        private Stream outputStream;
        private object stateLock = new object();

        public LocalProcess(RemoteProcessStartInfo startInfo)
        {
            if (startInfo == null)
                throw new ArgumentNullException(nameof(startInfo));

            this.process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = startInfo.FileName,
                    Arguments = startInfo.Arguments,
                    WorkingDirectory = startInfo.WorkingDirectory,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };

            this.OutputFileName = startInfo.OutputFileName;

            foreach (var pair in startInfo.EnvironmentVariables)
            {
                this.process.StartInfo.EnvironmentVariables[pair.Key] = pair.Value;
            }
        }

        public event EventHandler Exited;
        public event EventHandler<ProcessDataReceivedEventArgs> ErrorDataReceived;
        public event EventHandler<ProcessDataReceivedEventArgs> OutputDataReceived;

        public int ExitCode
        {
            get
            {
                lock (this.stateLock)
                {
                    if (!this.started)
                        throw new InvalidOperationException("The process has not been started.");
                    if (!this.process.HasExited)
                        throw new InvalidOperationException("The process has not terminated.");

                    return this.process.ExitCode;
                }
            }
        }
        public bool HasExited
        {
            get
            {
                lock (this.stateLock)
                {
                    if (!this.started)
                        throw new InvalidOperationException("The process has not been started.");

                    return this.process.HasExited;
                }
            }
        }
        public DateTime? StartTime
        {
            get
            {
                lock (this.stateLock)
                {
                    if (!this.started)
                        return null;

                    // Process reports StartTime in local time. It is converted so callers always
                    // get UTC, matching ExitTime.
                    return this.process.StartTime.ToUniversalTime();
                }
            }
        }
        public DateTime? ExitTime
        {
            get
            {
                lock (this.stateLock)
                {
                    if (!this.started || !this.process.HasExited)
                        return null;

                    return this.process.ExitTime.ToUniversalTime();
                }
            }
        }
        public string OutputFileName { get; }
        public Task Task { get; private set; }

        public void Start()
        {
            lock (this.stateLock)
            {
                if (this.started)
                    throw new InvalidOperationException("The process has already been started.");

                // The file is opened before the process launches, so a file that cannot be created
                // fails Start with no process running. The original error survives only as text in
                // the new exception's message.
                if (!string.IsNullOrWhiteSpace(this.OutputFileName))
                {
                    try
                    {
                        // Create replaces any existing file, and FileShare.None keeps others from
                        // opening it while output is written.
                        this.outputStream = FileEx.Open(
                            this.OutputFileName,
                            FileMode.Create,
                            FileAccess.Write,
                            FileShare.None
                        );
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException(
                            $"Cannot create file {this.OutputFileName} for process output: {ex.Message}");
                    }
                }

                this.processExited = new TaskCompletionSource<object>();
                // Subscribed before launching so an immediate exit is not missed. TrySetResult
                // lets a repeated signal pass without error.
                this.process.Exited += (s, e) => this.processExited.TrySetResult(null);

                this.process.Start();

                this.started = true;

                // Assigned inside the lock, so once Start returns a caller can await Task for the
                // full output and the Exited event.
                this.Task = this.ReadProcessOutputAsync();
            }
        }
        public void Kill()
        {
            lock (this.stateLock)
            {
                if (!this.started)
                    throw new InvalidOperationException("The process has not been started.");

                this.process.Kill();
            }
        }

        public void Dispose()
        {
            // The flag makes a second Dispose do nothing.
            if (!this.disposed)
            {
                this.process?.Dispose();
                this.outputStream?.Dispose();
                this.disposed = true;
            }
        }

        private void OnErrorDataReceived(ProcessDataReceivedEventArgs e)
        {
            var evt = this.ErrorDataReceived;
            if (evt != null)
                evt(this, e);
        }
        private void OnOutputDataReceived(ProcessDataReceivedEventArgs e)
        {
            var evt = this.OutputDataReceived;
            if (evt != null)
                evt(this, e);
        }
        private void OnExited(EventArgs e)
        {
            var evt = this.Exited;
            if (evt != null)
                evt(this, e);
        }

        private async Task ReadProcessOutputAsync()
        {
            // Yielding lets Start return and release its lock before any reading runs on the
            // caller's thread.
            await Task.Yield();

            // With an output file, standard output bypasses the events entirely. Standard error is
            // always raised line by line.
            var outputTask = this.outputStream == null
                ? ReadProcessLinesAsync(this.process.StandardOutput, this.OnOutputDataReceived)
                : CopyProcessLinesToFileAsync(this.process.StandardOutput, this.outputStream);
            var errorTask = ReadProcessLinesAsync(this.process.StandardError, this.OnErrorDataReceived);

            // All three must finish before Exited is raised, so subscribers see every line first.
            await Task.WhenAll(outputTask, errorTask, this.processExited.Task);

            this.OnExited(EventArgs.Empty);
        }
        private static async Task ReadProcessLinesAsync(TextReader reader, Action<ProcessDataReceivedEventArgs> raiseEvent)
        {
            await Task.Yield();

            string line;
            // ReadLineAsync returns null only at end of stream. Each line reaches subscribers
            // without its line terminator.
            while ((line = await reader.ReadLineAsync()) != null)
            {
                // A throwing subscriber is ignored so the pipe keeps being drained.
                try { raiseEvent(new ProcessDataReceivedEventArgs(line)); } catch { }
            }
        }
        private static async Task CopyProcessLinesToFileAsync(TextReader reader, Stream stream)
        {
            await Task.Yield();

            // No byte order mark is written. Disposing the writer flushes it and also closes the
            // output file stream.
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                char[] buffer = new char[4096];
                // Copies in blocks of up to 4096 characters rather than by lines, so the original
                // line breaks reach the file unchanged. A count of zero means end of stream.
                int length = await reader.ReadBlockAsync(buffer, 0, buffer.Length);
                while (length > 0)
                {
                    await writer.WriteAsync(buffer, 0, length);
                    length = await reader.ReadBlockAsync(buffer, 0, buffer.Length);
                }
            }
        }
    }
}
