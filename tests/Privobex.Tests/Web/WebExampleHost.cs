using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;

namespace Privobex.Tests.Web
{
    /// <summary>
    /// Serves the example application (WebExample/start.sh: nginx in front of
    /// fastcgi-mono-server4) on free loopback ports for the tests.
    /// </summary>
    public sealed class WebExampleHost : IDisposable
    {
        private readonly Process process;
        private readonly StringWriter output = new StringWriter();

        public WebExampleHost()
        {
            // Found above the test assembly, so the tests run from a build inside the repository.
            var script = TestHost.FindAbove(Path.Combine("WebExample", "start.sh"));
            this.AppDirectory = Path.GetDirectoryName(script);
            var webPort = TestHost.FreePort();
            var fastCgiPort = TestHost.FreePort();
            var info = new ProcessStartInfo("bash", "\"" + script + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // start.sh receives the ports and the build switch through the environment.
            info.EnvironmentVariables["SKIP_BUILD"] = "1";
            info.EnvironmentVariables["WEB_PORT"] = webPort.ToString();
            info.EnvironmentVariables["FASTCGI_PORT"] = fastCgiPort.ToString();
            this.process = Process.Start(info);
            this.process.OutputDataReceived += (s, e) => { lock (this.output) this.output.WriteLine(e.Data); };
            this.process.ErrorDataReceived += (s, e) => { lock (this.output) this.output.WriteLine(e.Data); };
            this.process.BeginOutputReadLine();
            this.process.BeginErrorReadLine();

            this.BaseUrl = "http://127.0.0.1:" + webPort;
            // No automatic redirects, so tests see 301/302 and Location. No cookies, so tests
            // share no session.
            this.Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false })
            {
                BaseAddress = new Uri(this.BaseUrl),
                Timeout = TimeSpan.FromSeconds(60)
            };

            // Polls /hello every 500 ms for up to 90 seconds. A refused connection surfaces from
            // .Result as AggregateException.
            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                try
                {
                    if (this.Client.GetAsync("/hello").Result.StatusCode == HttpStatusCode.OK)
                        break;
                }
                catch (AggregateException)
                {
                }
                if (this.process.HasExited || DateTime.UtcNow > deadline)
                {
                    // The constructor is about to throw, so it stops the processes itself first.
                    this.Dispose();
                    // The output handlers may still be writing.
                    lock (this.output)
                        throw new InvalidOperationException("The example host did not start:\n" + this.output);
                }
                Thread.Sleep(500);
            }
        }

        public string BaseUrl { get; }
        public string AppDirectory { get; }
        public HttpClient Client { get; }

        public void Dispose()
        {
            this.Client.Dispose();
            if (!this.process.HasExited)
            {
                // start.sh stops nginx and the FastCGI server when it gets SIGTERM.
                using (var kill = Process.Start("kill", "-TERM " + this.process.Id))
                    kill.WaitForExit();
                // A 15-second grace period for start.sh's own shutdown, then a hard kill.
                if (!this.process.WaitForExit(15000))
                    this.process.Kill();
            }
            this.process.Dispose();
        }
    }
}
