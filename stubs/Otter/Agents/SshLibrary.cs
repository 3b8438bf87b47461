// Replaces the SDK's SSH library choice (Inedo.Ssh.SshLibrary).
namespace Privobex.Agents.Ssh
{
    public enum SshLibrary
    {
        libssh2WithFallback,
        SSH_Net
    }
}
