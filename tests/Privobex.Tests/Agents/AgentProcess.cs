using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Privobex.Agents;

namespace Privobex.Tests.Agents
{
    /// <summary>
    /// A copy of the agent program's build output in a temporary folder, with its own .config
    /// (loopback, a free port, an AES key), run with mono the way a user runs it; or a copy of
    /// another program's build output (<c>exeName</c>) with the .config it was built with.
    /// </summary>
    internal sealed class AgentProcess : IDisposable
    {
        private Process process;
        private readonly string exeName;
        private readonly StringBuilder output = new StringBuilder();

        public AgentProcess(byte[] key = null, string exeName = ExeName)
        {
            this.Key = key;
            this.exeName = exeName;
            this.Folder = Path.Combine(Path.GetTempPath(), "privobex-agent-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Folder);

            // The program's own build output: src/<program>/bin/<configuration>/<framework>, beside this test's.
            var binFolder = new DirectoryInfo(Path.GetDirectoryName(typeof(AgentProcess).Assembly.Location));
            var programFolder = TestHost.FindAbove(Path.Combine("src", Path.GetFileNameWithoutExtension(exeName), "bin", binFolder.Parent.Name, binFolder.Name));
            foreach (var file in Directory.GetFiles(programFolder))
                File.Copy(file, Path.Combine(this.Folder, Path.GetFileName(file)));

            this.Port = TestHost.FreePort();
            if (exeName != ExeName)
                return;

            File.WriteAllText(
                Path.Combine(this.Folder, ExeName + ".config"),
                $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration><appSettings>
  <add key=""Address"" value=""127.0.0.1"" />
  <add key=""Port"" value=""{this.Port}"" />
  <add key=""EncryptionKey"" value=""{(key != null ? BitConverter.ToString(key).Replace("-", "") : "")}"" />
</appSettings></configuration>"
            );
        }

        public const string ExeName = "PrivobexAgentService.exe";

        public string Folder { get; }
        public int Port { get; }
        public byte[] Key { get; }
        /// <summary>Environment variables the program gets beside the test's own.</summary>
        public Dictionary<string, string> Environment { get; } = new Dictionary<string, string>();
        public string Output
        {
            get
            {
                lock (this.output)
                    return this.output.ToString();
            }
        }

        public AgentEndpoint Endpoint(byte[] key = null) => new AgentEndpoint("127.0.0.1", this.Port, key ?? this.Key);

        /// <summary>
        /// Runs the program to its end and returns its exit code; the output is in <see cref="Output"/>.
        /// </summary>
        public int Run(string arguments, string servicesFolder = null)
        {
            this.Start(new ProcessStartInfo("mono", this.exeName + " " + arguments), servicesFolder);
            if (!this.process.WaitForExit(60000))
                throw new TimeoutException("The agent program did not end: " + this.Output);

            this.process.WaitForExit();
            return this.process.ExitCode;
        }

        /// <summary>
        /// Starts `run` in a terminal (script(1)), so that Ctrl+C reaches it as it does a user's.
        /// </summary>
        public void StartInTerminal()
        {
            // A terminal has a type: Mono handles Ctrl+C only for one it knows (not TERM=dumb). The shell
            // that script(1) starts execs mono, so that Ctrl+C does not end the shell (dash) instead.
            var startInfo = new ProcessStartInfo("script", $"-qefc \"exec mono {this.exeName} run\" /dev/null") { RedirectStandardInput = true, UseShellExecute = false };
            startInfo.EnvironmentVariables["TERM"] = "xterm";
            this.Start(startInfo, null);
        }

        /// <summary>
        /// Starts `run` in a terminal and waits until the agent answers.
        /// </summary>
        public async Task StartInTerminalAndWaitAsync()
        {
            this.StartInTerminal();
            using (var probe = new MetaAgentClient(this.Endpoint()))
                await this.ConnectAsync(probe);
        }

        /// <summary>
        /// Connects the client, retrying while the agent is still starting.
        /// </summary>
        public async Task ConnectAsync(PrivobexAgentClientBase client)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    await client.ConnectAsync();
                    return;
                }
                catch (SocketException) when (i < 100 && !this.process.HasExited)
                {
                    await Task.Delay(200);
                }
            }
        }

        public int PressCtrlC()
        {
            // run registers its Ctrl+C handler just after the server starts: give it that moment.
            Thread.Sleep(1000);
            this.process.StandardInput.Write('\x03');
            this.process.StandardInput.Flush();
            if (!this.process.WaitForExit(30000))
                throw new TimeoutException("The agent did not stop on Ctrl+C: " + this.Output);

            this.process.WaitForExit();
            return this.process.ExitCode;
        }

        public void Dispose()
        {
            try
            {
                if (this.process != null && !this.process.HasExited)
                    this.process.Kill();
            }
            catch
            {
            }

            this.process?.Dispose();
            try
            {
                Directory.Delete(this.Folder, true);
            }
            catch
            {
            }
        }

        private void Start(ProcessStartInfo startInfo, string servicesFolder)
        {
            startInfo.WorkingDirectory = this.Folder;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            if (servicesFolder != null)
                startInfo.EnvironmentVariables["PRIVOBEX_SERVICES_DIR"] = servicesFolder;
            foreach (var variable in this.Environment)
                startInfo.EnvironmentVariables[variable.Key] = variable.Value;

            this.process = new Process { StartInfo = startInfo };
            this.process.OutputDataReceived += (s, e) => { lock (this.output) this.output.AppendLine(e.Data); };
            this.process.ErrorDataReceived += (s, e) => { lock (this.output) this.output.AppendLine(e.Data); };
            this.process.Start();
            this.process.BeginOutputReadLine();
            this.process.BeginErrorReadLine();
        }
    }
}
