using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Xunit;

namespace Privobex.Tests.Ssh
{
    [Collection("sshd")]
    public sealed class SshProcessTests
    {
        private readonly SshServerFixture server;

        public SshProcessTests(SshServerFixture server) => this.server = server;

        [Fact]
        public async Task RunsCommandWithArgumentsEnvironmentAndWorkingDirectory()
        {
            var folder = this.server.NewFolder();
            using (var client = await this.server.ConnectAsRootAsync())
            {
                var startInfo = new RemoteProcessStartInfo
                {
                    FileName = "/bin/sh",
                    Arguments = "-c \"echo $PRIVOBEX_VALUE; pwd; printf '%s\\n' failed >&2; exit 3\"",
                    WorkingDirectory = folder
                };
                // The space checks that the value arrives as one value.
                startInfo.EnvironmentVariables["PRIVOBEX_VALUE"] = "hello world";

                var output = new List<string>();
                var error = new List<string>();
                int exited = 0;
                using (var process = client.CreateProcess(startInfo))
                {
                    // The handlers may run on other threads, hence the locks.
                    process.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data); };
                    process.ErrorDataReceived += (s, e) => { lock (error) error.Add(e.Data); };
                    process.Exited += (s, e) => Interlocked.Increment(ref exited);
                    process.Start();
                    // The 30-second token makes a hanging process fail the test instead of
                    // stalling the run.
                    await process.WaitAsync(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);

                    // Exactly two lines in order: the echoed value, then pwd's WorkingDirectory.
                    // No extra entry reaches the handler at the end of the stream.
                    Assert.Equal(new[] { "hello world", folder }, output);
                    Assert.Equal(new[] { "failed" }, error);
                    Assert.Equal(3, process.ExitCode);
                    // Exited fires exactly once.
                    Assert.Equal(1, exited);
                }
            }
        }

        [Fact]
        public async Task TerminateKillsTheRemoteProcess()
        {
            using (var client = await this.server.ConnectAsRootAsync())
            using (var process = client.CreateProcess(new RemoteProcessStartInfo { FileName = "sleep", Arguments = "60" }))
            {
                var watch = Stopwatch.StartNew();
                process.Start();
                // Terminate comes right after Start. Finishing well under sleep's 60 seconds shows
                // the process was killed rather than waited out.
                process.Terminate();
                await process.WaitAsync(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30));
                // An exit code is recorded even for a terminated process.
                Assert.NotNull(process.ExitCode);
            }
        }
    }
}
