using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Xunit;

namespace Privobex.Tests.AgentJobs
{
    /// <summary>
    /// Processes the client creates run on the agent (ProcessJob → LocalProcess).
    /// </summary>
    [Collection("Agent jobs")]
    public sealed class RemoteProcessTests
    {
        private readonly AgentFixture fixture;

        public RemoteProcessTests(AgentFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task OutputErrorAndExitCodeComeBack()
        {
            var folder = this.fixture.NewFolder();
            var startInfo = new RemoteProcessStartInfo
            {
                FileName = "/bin/sh",
                Arguments = "-c \"echo out1; echo err1 >&2; pwd; echo $JOBS_VALUE; exit 3\"",
                WorkingDirectory = folder
            };
            // A variable set on the client must reach the shell on the agent; pwd shows that
            // WorkingDirectory was applied there.
            startInfo.EnvironmentVariables["JOBS_VALUE"] = "from the client";

            var output = new List<string>();
            var errors = new List<string>();
            int exited = 0;
            using (var process = this.fixture.Client.CreateProcess(startInfo))
            {
                process.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data); };
                process.ErrorDataReceived += (s, e) => { lock (errors) errors.Add(e.Data); };
                // Counted to show that Exited is raised exactly once.
                process.Exited += (s, e) => Interlocked.Increment(ref exited);
                // A process that has not run has no exit code.
                Assert.Null(process.ExitCode);

                process.Start();
                await AgentFixture.Within(process.WaitAsync(CancellationToken.None));

                Assert.Equal(3, process.ExitCode);
            }

            Assert.Equal(new[] { "out1", folder, "from the client" }, output);
            Assert.Equal(new[] { "err1" }, errors);
            Assert.Equal(1, exited);
        }

        [Fact]
        public async Task AProgramThatDoesNotExistFailsAtTheClient()
        {
            using (var process = this.fixture.Client.CreateProcess(new RemoteProcessStartInfo { FileName = "/no/such/program" }))
            {
                process.Start();
                // A missing program fails at WaitAsync, not at Start, as a Win32Exception, and
                // ExitCode stays null.
                await Assert.ThrowsAsync<Win32Exception>(() => AgentFixture.Within(process.WaitAsync(CancellationToken.None)));
                Assert.Null(process.ExitCode);
            }
        }
    }
}
