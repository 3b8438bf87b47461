using System.Threading.Tasks;
using Privobex.Agents;
using Privobex.Agents.Ssh;
using Privobex.Agents.Ssh.Libssh2;
using Xunit;

namespace Privobex.Tests.Ssh
{
    [Collection("sshd")]
    public sealed class SshConnectTests
    {
        private readonly SshServerFixture server;

        public SshConnectTests(SshServerFixture server) => this.server = server;

        [Fact]
        public async Task LogsInWithPrivateKeyAndWithPassword()
        {
            using (var client = await this.server.ConnectAsRootAsync())
            {
                Assert.Equal("root", await client.GetEnvironmentVariableValueAsync("USER"));
                var info = await client.GetEnvironmentInfoAsync();
                Assert.Equal(PrivobexAgentPlatform.Unix, info.Platform);
                // The reported temporary folder is the one given to SshConnectionInfo in the
                // fixture's ConnectAsync.
                Assert.Equal(this.server.Root, info.TempDirectory);
                Assert.False(string.IsNullOrWhiteSpace(info.OperatingSystem));
            }

            // AuthorizedKeysFile holds one file for every user, so password login is checked
            // separately as the fixture's local user.
            using (var client = await this.server.ConnectAsync(new SshPasswordCredentials(this.server.UserName, SshServerFixture.Password)))
            {
                Assert.Equal(this.server.UserName, await client.GetEnvironmentVariableValueAsync("USER"));
                // An unset variable comes back as null, not as an empty string.
                Assert.Null(await client.GetEnvironmentVariableValueAsync("PRIVOBEX_NOT_SET"));
            }
        }

        [Fact]
        public async Task WrongPasswordFailsWithAuthenticationError()
        {
            // A wrong password fails during connecting, before any command runs.
            var ex = await Assert.ThrowsAsync<SshException>(() => this.server.ConnectAsync(new SshPasswordCredentials(this.server.UserName, "wrong")));
            Assert.Equal(-18, ex.ErrorCode); // LIBSSH2_ERROR_AUTHENTICATION_FAILED
        }
    }
}
