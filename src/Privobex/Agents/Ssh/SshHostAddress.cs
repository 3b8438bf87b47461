using System;

namespace Privobex.Agents.Ssh
{
    /// <summary>
    /// Represents the information needed to connect to a host via SSH.
    /// </summary>
    internal sealed class SshHostAddress
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SshHostAddress"/> class.
        /// </summary>
        /// <param name="hostName">The host name of the SSH server.</param>
        /// <param name="port">The port number of the SSH server.</param>
        /// <param name="hostKeyHash">The key hash used to validate connections to the host.</param>
        public SshHostAddress(string hostName, int port, byte[] hostKeyHash)
        {
            // Whitespace-only names are rejected too, though the exception type says null.
            if (string.IsNullOrWhiteSpace(hostName))
                throw new ArgumentNullException(nameof(hostName));
            // Valid range is 1 to 65535. Port 0 is rejected.
            if (port <= 0 || port > 65535)
                throw new ArgumentOutOfRangeException(nameof(port));

            this.HostName = hostName;
            this.Port = port;
            if (hostKeyHash != null)
            {
                // Only 16-byte (MD5) or 20-byte (SHA1) hashes are accepted. A null hash skips this
                // check and leaves HostKeyHash null, so no host key is set.
                if (hostKeyHash.Length != 16 && hostKeyHash.Length != 20)
                    throw new ArgumentException("Host key hash must be either 16 bytes (for MD5) or 20 bytes (for SHA1).");
                // The caller's array is stored by reference, so later edits to it show through
                // HostKeyHash.
                this.HostKeyHash = hostKeyHash;
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SshHostAddress"/> class
        /// using the default port number (22).
        /// </summary>
        /// <param name="hostName">The host name of the SSH server.</param>
        /// <param name="hostKeyHash">The 16- or 20-byte key hash used to validate connections to the host.</param>
        public SshHostAddress(string hostName, byte[] hostKeyHash)
            : this(hostName, 22, hostKeyHash)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SshHostAddress"/> class.
        /// </summary>
        /// <param name="hostName">The host name of the SSH server.</param>
        /// <param name="port">The port number of the SSH server.</param>
        public SshHostAddress(string hostName, int port)
            : this(hostName, port, null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SshHostAddress"/> class
        /// using the default port number (22).
        /// </summary>
        /// <param name="hostName">The host name of the SSH server.</param>
        public SshHostAddress(string hostName)
            : this(hostName, 22, null)
        {
        }

        /// <summary>
        /// Gets the host name of the SSH server.
        /// </summary>
        public string HostName { get; }
        /// <summary>
        /// Gets the port number of the SSH server.
        /// </summary>
        public int Port { get; }
        /// <summary>
        /// Gets the key hash used to validate connections to the host.
        /// </summary>
        public byte[] HostKeyHash { get; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The default port is omitted: port 22 prints "host", port 2222 prints "host:2222".
            return $"{this.HostName}{(this.Port == 22 ? string.Empty : ":" + this.Port)}";
        }
    }
}
