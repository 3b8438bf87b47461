/*
 * Reports a Unix-style platform by checking for a forward-slash path separator.
 */
using System.IO;

namespace Privobex.Agents.Ssh.Libssh2
{
    internal static class Config
    {
        /// <summary>
        /// This is true wherever the separator is '/', not only on Linux.
        /// </summary>
        public static bool IsLinux => Path.DirectorySeparatorChar == '/';
    }
}
