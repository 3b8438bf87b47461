/*
 * Agent reached over PowerShell, with persisted server, endpoint, timeout, temp-path and
 * credential settings; its connections come from AgentConnectionFactory. GetCredentials takes the
 * login either from overrides set on a nested agent or from the named stored credential.
 * GetNestedAgent produces such a nested agent for impersonation.
 */
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Inedo.Documentation;
using Privobex.Extensibility;
using Privobex.Extensibility.Credentials;
using Privobex.Extensions.Credentials;
using Privobex.Otter.Extensibility.Agents;
using Inedo.Serialization;
using UsernamePasswordCredentials = Privobex.Extensions.Credentials.UsernamePasswordCredentials;

namespace Privobex.Otter.Extensions.Agents.PowerShell
{
    public sealed class PowerShellAgent : ConnectingAgent
    {
        /// <summary>
        /// Set only by GetNestedAgent; when both are present they take precedence over
        /// CredentialName.
        /// </summary>
        private string userNameOverride;
        private SecureString passwordOverride;

        [Persistent]
        public string ServerName { get; set; }
        [Persistent]
        public string WSManUrl { get; set; }
        [Persistent]
        public int TimeoutMinutes { get; set; } = 30;
        [Persistent]
        public string TempPath { get; set; }
        [Persistent]
        public string CredentialName { get; set; }

        public override bool SupportsImpersonation => true;

        public override RichDescription GetDescription() => new RichDescription("PowerShell");

        public UsernamePasswordCredentials GetCredentials()
        {
            // The override needs a non-empty user name and a non-null password; a user name alone
            // falls through to the stored credential.
            if (!string.IsNullOrEmpty(this.userNameOverride) && this.passwordOverride != null)
            {
                return new UsernamePasswordCredentials
                {
                    UserName = this.userNameOverride,
                    Password = this.passwordOverride
                };
            }

            // Resolves CredentialName with a context built from two nulls.
            var context = new CredentialResolutionContext(null, null);
            var credentials = SecureCredentials.TryCreate(this.CredentialName, context);

            // Two UsernamePasswordCredentials types are accepted, and the other one is copied
            // field by field into the returned type; any other credential type, or none, yields
            // null.
            if (credentials is UsernamePasswordCredentials u)
                return u;
            else if (credentials is Privobex.Extensibility.Credentials.UsernamePasswordCredentials u2)
                return new UsernamePasswordCredentials { UserName = u2.UserName, Password = u2.Password };
            else
                return null;
        }

        public override OtterAgent GetNestedAgent(bool isolated, string userName, SecureString password)
        {
            // Returns a new agent on every call, with the same settings and the given login; the
            // isolated argument is not used.
            return new PowerShellAgent
            {
                ServerName = this.ServerName,
                WSManUrl = this.WSManUrl,
                TempPath = this.TempPath,
                TimeoutMinutes = this.TimeoutMinutes,
                CredentialName = this.CredentialName,
                userNameOverride = userName,
                passwordOverride = password
            };
        }

        protected override ValueTask<AgentConnection> CreateConnectionAsync(CancellationToken cancellationToken)
        {
            // Dispatches on PowerShellAgent, which the factory's static constructor registers to
            // build a PowerShellAgentConnection.
            return AgentConnectionFactory.CreateConnectionAsync(this, cancellationToken);
        }
    }
}
