using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents.Ssh.Libssh2;

namespace Privobex.Agents.Ssh
{
    /// <summary>
    /// Encapsulates login credentials for a specific username using a private key.
    /// </summary>
    public sealed class SshPrivateKeyCredentials : SshCredentials
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SshPrivateKeyCredentials"/> class.
        /// </summary>
        /// <param name="userName">The username.</param>
        /// <param name="privateKey">The contents of an OpenSSH-formatted private key.</param>
        /// <param name="passphrase">The passphrase protecting the private key.</param>
        public SshPrivateKeyCredentials(string userName, byte[] privateKey, SecureString passphrase = null)
            : base(userName)
        {
            // A key array is required, but an empty array still passes this check.
            this.PrivateKey = privateKey ?? throw new System.ArgumentNullException(nameof(privateKey));
            // A null passphrase is kept as given. A non-null SecureString is stored by reference,
            // not copied.
            this.Passphrase = passphrase;
        }

        /// <summary>
        /// Gets the contents of an OpenSSH-formatted private key.
        /// </summary>
        public byte[] PrivateKey { get; }
        /// <summary>
        /// Gets the passphrase protecting the private key.
        /// </summary>
        public SecureString Passphrase { get; }

        /// <summary>
        /// The check is handed to the session along with these credentials. Its task is returned
        /// directly, without being awaited here.
        /// </summary>
        internal override Task ValidateAsync(Libssh2Session session, CancellationToken cancellationToken)
        {
            return session.ValidateCredentialsAsync(this, cancellationToken);
        }
    }
}
