/*
 * ProcessJob runs a program on the agent and streams its output back to the caller. On the agent,
 * ExecuteAsync starts a LocalProcess, forwards each output or error line through Post with a
 * one-byte stream tag, kills the process on cancellation and returns the exit code. On the calling
 * side, DataReceived decodes those tagged chunks into OutputDataReceived and ErrorDataReceived
 * events. Serialize and Deserialize fix the wire order of the settings, and the reply is the exit
 * code as a 32-bit integer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Inedo.Serialization;

namespace Privobex.Agents
{
    [Serializable]
    public sealed class ProcessDataReceivedEventArgs : EventArgs
    {
        public ProcessDataReceivedEventArgs(string data)
        {
            this.Data = data;
        }

        public string Data { get; }
    }

    internal sealed class ProcessJob : RemoteJob
    {
        /// <summary>
        /// UTF-8 without a byte order mark, so each chunk holds only the text's bytes.
        /// </summary>
        private readonly UTF8Encoding encoding = new UTF8Encoding(false);

        /// <summary>
        /// Occurs when the associated process writes to its standard output stream.
        /// </summary>
        public event EventHandler<ProcessDataReceivedEventArgs> OutputDataReceived;
        /// <summary>
        /// Occurs when the associated process writes to its standard error stream.
        /// </summary>
        public event EventHandler<ProcessDataReceivedEventArgs> ErrorDataReceived;

        /// <summary>
        /// Gets or sets the name of the application to run on the agent.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Gets or sets the arguments to provide when <see cref="FileName"/> is invoked.
        /// </summary>
        public string Arguments { get; set; }
        /// <summary>
        /// Gets or sets the working directory to use for the process.
        /// </summary>
        public string WorkingDirectory { get; set; }
        /// <summary>
        /// Gets or sets the path to a file where all process output should be written instead of
        /// having it be sent back in chunks as the process runs.
        /// </summary>
        public string OutputFileName { get; set; }
        /// <summary>
        /// Gets or sets the environment variables to use for the process.
        /// </summary>
        public IDictionary<string, string> EnvironmentVariables { get; set; }

        public override async Task<object> ExecuteAsync(CancellationToken cancellationToken)
        {
            var startInfo = new RemoteProcessStartInfo
            {
                FileName = this.FileName,
                Arguments = this.Arguments,
                WorkingDirectory = this.WorkingDirectory,
                OutputFileName = this.OutputFileName
            };

            // EnvironmentVariables must not be null here. Deserialize always supplies a
            // dictionary.
            foreach (var pair in this.EnvironmentVariables)
                startInfo.EnvironmentVariables[pair.Key] = pair.Value;

            using (var process = new LocalProcess(startInfo))
            {
                // Tag 0 marks standard output and tag 1 standard error, matching DataReceived.
                process.OutputDataReceived += (s, e) => this.PostProcessData(0, e.Data);
                process.ErrorDataReceived += (s, e) => this.PostProcessData(1, e.Data);

                process.Start();

                // Registered after Start so Kill never meets an unstarted process. Errors are
                // swallowed because the process may already have ended. A token that is already
                // canceled runs the callback at once.
                cancellationToken.Register(
                    () =>
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch
                        {
                        }
                    }
                );

                // Task ends only after the output is drained and the process has exited, so
                // ExitCode no longer throws.
                await process.Task;
                return process.ExitCode;
            }
        }

        private void PostProcessData(byte streamIndex, string data)
        {
            // One tag byte then the text: "ok" on standard output becomes 3 bytes, 0 followed by
            // the two letters.
            var buffer = new byte[this.encoding.GetByteCount(data) + 1];
            buffer[0] = streamIndex;
            this.encoding.GetBytes(data, 0, data.Length, buffer, 1);
            this.Post(buffer);
        }

        public override void Serialize(Stream stream)
        {
            var writer = new BinaryWriter(stream, this.encoding);
            writer.Write(this.FileName);
            // Null settings become empty strings, so after Deserialize they are empty rather than
            // null. An empty OutputFileName then means no output file in LocalProcess.
            writer.Write(this.Arguments ?? string.Empty);
            writer.Write(this.WorkingDirectory ?? string.Empty);
            writer.Write(this.OutputFileName ?? string.Empty);
            if (this.EnvironmentVariables != null)
            {
                SlimBinaryFormatter.WriteLength(stream, this.EnvironmentVariables.Count);
                foreach (var pair in this.EnvironmentVariables)
                {
                    writer.Write(pair.Key ?? string.Empty);
                    writer.Write(pair.Value ?? string.Empty);
                }
            }
            else
            {
                // A missing dictionary is written as a single zero byte where the count would be.
                writer.Write((byte)0);
            }
        }
        public override void Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            this.FileName = reader.ReadString();
            this.Arguments = reader.ReadString();
            this.WorkingDirectory = reader.ReadString();
            this.OutputFileName = reader.ReadString();
            var length = SlimBinaryFormatter.ReadLength(stream);
            this.EnvironmentVariables = new Dictionary<string, string>(length);
            for (int i = 0; i < length; i++)
            {
                var key = reader.ReadString();
                var value = reader.ReadString();
                this.EnvironmentVariables[key] = value;
            }
        }

        public override void SerializeResponse(Stream stream, object result)
        {
            var writer = new BinaryWriter(stream);
            // The result must be a boxed int, the exit code that ExecuteAsync returns.
            writer.Write((int)result);
        }
        public override object DeserializeResponse(Stream stream)
        {
            var reader = new BinaryReader(stream);
            return reader.ReadInt32();
        }

        protected override void DataReceived(byte[] data)
        {
            // Any tag other than 0 is treated as standard error. The chunk must hold at least the
            // tag byte.
            var streamIndex = data[0];
            var text = this.encoding.GetString(data, 1, data.Length - 1);
            if (streamIndex == 0)
                this.OnOutputDataReceived(new ProcessDataReceivedEventArgs(text));
            else
                this.OnErrorDataReceived(new ProcessDataReceivedEventArgs(text));
        }

        private void OnOutputDataReceived(ProcessDataReceivedEventArgs e)
        {
            var evt = this.OutputDataReceived;
            if (evt != null)
                evt(this, e);
        }
        private void OnErrorDataReceived(ProcessDataReceivedEventArgs e)
        {
            var evt = this.ErrorDataReceived;
            if (evt != null)
                evt(this, e);
        }
    }
}
