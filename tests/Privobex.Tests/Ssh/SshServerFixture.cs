using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents.Ssh;
using Xunit;

namespace Privobex.Tests.Ssh
{
    /// <summary>
    /// Debian's sshd on a free loopback port, with a throwaway host key, a key for root and a
    /// local user with a (multi-byte) password, all under a temporary folder. Needs root.
    /// </summary>
    public sealed class SshServerFixture : IDisposable
    {
        public const string Password = "Privobex-pw-1";
        private readonly Process sshd;
        private readonly StringBuilder log = new StringBuilder();

        public SshServerFixture()
        {
            this.Root = Path.Combine(Path.GetTempPath(), "privobex-ssh-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Root);
            // Debian's sshd does not start without its privilege-separation folder.
            Directory.CreateDirectory("/run/sshd");
            // Keys without a passphrase, so sshd and the client load them unattended.
            Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f \"{this.Root}/host_key\"");
            Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f \"{this.Root}/user_key\"");
            // AuthorizedKeysFile is an absolute path, so this one file authorizes the key for
            // every user, root included.
            File.Copy(Path.Combine(this.Root, "user_key.pub"), Path.Combine(this.Root, "authorized_keys"));
            this.PrivateKey = File.ReadAllBytes(Path.Combine(this.Root, "user_key"));

            // -M creates no home folder; the user's home is "/".
            Run("useradd", $"-M -d / -s /bin/sh {this.UserName}");
            // chpasswd reads "user:password" lines from standard input.
            Run("chpasswd", null, true, $"{this.UserName}:{Password}\n");

            this.Port = TestHost.FreePort();

            var config = Path.Combine(this.Root, "sshd_config");
            // UsePAM no makes sshd check the password set by chpasswd itself. StrictModes no
            // accepts the temporary folder's permissions. AcceptEnv passes the client's variables
            // through. internal-sftp serves SFTP inside sshd.
            File.WriteAllText(config, string.Join("\n",
                "Port " + this.Port,
                "ListenAddress 127.0.0.1",
                $"HostKey {this.Root}/host_key",
                $"PidFile {this.Root}/sshd.pid",
                $"AuthorizedKeysFile {this.Root}/authorized_keys",
                "PermitRootLogin yes",
                "PasswordAuthentication yes",
                "KbdInteractiveAuthentication no",
                "UsePAM no",
                "StrictModes no",
                "AcceptEnv *",
                "Subsystem sftp internal-sftp",
                ""));

            // -D keeps sshd in the foreground, so this Process is the server itself. -e sends its
            // log to stderr, which feeds the startup error message.
            this.sshd = new Process { StartInfo = new ProcessStartInfo("/usr/sbin/sshd", $"-D -e -f \"{config}\"") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true } };
            this.sshd.ErrorDataReceived += (s, e) => { lock (this.log) this.log.AppendLine(e.Data); };
            this.sshd.Start();
            this.sshd.BeginErrorReadLine();

            // Tests connect only after sshd accepts connections.
            TestHost.WaitForPort(this.Port, this.sshd, () => { lock (this.log) return this.log.ToString(); });
        }

        public string Root { get; }
        /// <summary>A local user of this fixture only (test runs may overlap on one machine).</summary>
        public string UserName { get; } = "pxssh" + Guid.NewGuid().ToString("N").Substring(0, 10);
        public int Port { get; }
        public byte[] PrivateKey { get; }

        /// <summary>A new folder under the fixture's root, for one test's files.</summary>
        public string NewFolder()
        {
            var path = Path.Combine(this.Root, "t" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }

        public Task<SshAgentClient> ConnectAsRootAsync() => this.ConnectAsync(new SshPrivateKeyCredentials("root", this.PrivateKey));

        public Task<SshAgentClient> ConnectAsync(SshCredentials credentials) =>
            SshAgentClient.ConnectAsync(new SshConnectionInfo("127.0.0.1", this.Root, credentials, port: this.Port));

        public void Dispose()
        {
            // Failures here are swallowed so that removing the user and the folder still runs.
            try
            {
                if (!this.sshd.HasExited)
                    this.sshd.Kill();
                this.sshd.WaitForExit(5000);
            }
            catch
            {
            }
            try { Run("userdel", this.UserName); } catch { }
            try { Directory.Delete(this.Root, true); } catch { }
        }

        /// <summary>
        /// Up to 10 attempts, 300 ms apart, about 2.7 seconds of waiting. The tenth failure
        /// propagates. With check false a failing exit code does not throw, so it is never retried.
        /// </summary>
        private static int Run(string fileName, string arguments, bool check = true, string input = null)
        {
            // useradd/chpasswd/userdel fail while another run holds the lock on /etc/passwd.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return TestHost.Run(fileName, arguments, check, input);
                }
                catch (InvalidOperationException) when (attempt < 10)
                {
                    Thread.Sleep(300);
                }
            }
        }
    }

    /// <summary>
    /// One collection means one sshd for all "sshd" classes. xUnit does not run tests of one
    /// collection in parallel.
    /// </summary>
    [CollectionDefinition("sshd")]
    public sealed class SshServerCollection : ICollectionFixture<SshServerFixture>
    {
    }
}
