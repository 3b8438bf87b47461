using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents.Ssh.Libssh2;

namespace Privobex.Agents.Ssh
{
    /// <summary>
    /// Encapsulates login credentials for a specific username.
    /// </summary>
    public sealed class SshPasswordCredentials : SshCredentials
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SshPasswordCredentials"/> class.
        /// </summary>
        /// <param name="userName">The username.</param>
        /// <param name="password">The password.</param>
        public SshPasswordCredentials(string userName, SecureString password)
            : base(userName)
        {
            this.Password = password ?? throw new System.ArgumentNullException(nameof(password));
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SshPasswordCredentials"/> class,
        /// converting the password to a <see cref="System.Security.SecureString"/>.
        /// </summary>
        /// <param name="userName">The username.</param>
        /// <param name="password">The password.</param>
        public SshPasswordCredentials(string userName, string password)
            : base(userName)
        {
            if (password == null)
                throw new System.ArgumentNullException(nameof(password));
            var securePassword = new SecureString();
            foreach (var c in password)
                securePassword.AppendChar(c);
            securePassword.MakeReadOnly();
            this.Password = securePassword;
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        public SecureString Password { get; }

        internal override Task ValidateAsync(Libssh2Session session, CancellationToken cancellationToken)
        {
            return session.ValidateCredentialsAsync(this, cancellationToken);
        }
    }
}
