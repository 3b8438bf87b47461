using System.Threading.Tasks;
using Privobex.Otter.Extensions.Agents.Ssh;
using Privobex.Tests.Otter;
using Privobex.Tests.Ssh;
using Xunit;

namespace Privobex.Tests.OtterAgents
{
    /// <summary>
    /// A server reached through the SSH agent: credentials from the database, session from Privobex.Agents.Ssh.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class SshAgentTests : IClassFixture<SshServerFixture>
    {
        private readonly SshServerFixture sshd;

        public SshAgentTests(SshServerFixture sshd) => this.sshd = sshd;

        [Fact]
        public async Task SshAgent_ReachesServerWithStoredCredentials()
        {
            // Function access is off; the agent reads the credential by name without it.
            var credential = OtterAgentsData.StoreCredentials(this.sshd.UserName, SshServerFixture.Password, false);
            using (var agent = new SshAgent { HostName = "127.0.0.1", Port = this.sshd.Port, CredentialName = credential, CredentialTypeName = "UsernamePassword" })
            {
                var folder = this.sshd.NewFolder();
                // World-writable, so the SSH user can write in a folder this process created.
                TestHost.Run("chmod", "777 " + folder);
                await AgentConnectionTests.ReachServerAsync(agent, folder);
                // The endpoint is the host and port joined by a colon.
                Assert.Equal("127.0.0.1:" + this.sshd.Port, (await agent.GetConnectionAsync()).Endpoint);
            }
        }
    }
}
