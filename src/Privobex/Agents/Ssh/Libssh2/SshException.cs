using System;

namespace Privobex.Agents.Ssh.Libssh2
{
    /// <summary>
    /// A libssh2 call failed; ErrorCode is the negative LIBSSH2_ERROR_* value it returned.
    /// </summary>
    public class SshException : Exception
    {
        public SshException(int errorCode)
            : this(errorCode, "libssh2 error " + errorCode + ".")
        {
        }
        public SshException(int errorCode, string message)
            : base(message)
        {
            this.ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    /// <summary>
    /// An SFTP request failed (LIBSSH2_ERROR_SFTP_PROTOCOL); SftpErrorCode is the server's SSH_FX_* status.
    /// </summary>
    public sealed class SftpException : SshException
    {
        private const int LIBSSH2_ERROR_SFTP_PROTOCOL = -31;

        public SftpException(int sftpErrorCode)
            : this(sftpErrorCode, "SFTP error " + sftpErrorCode + ".")
        {
        }
        public SftpException(int sftpErrorCode, string message)
            : base(LIBSSH2_ERROR_SFTP_PROTOCOL, message)
        {
            this.SftpErrorCode = sftpErrorCode;
        }

        public int SftpErrorCode { get; }
    }
}
