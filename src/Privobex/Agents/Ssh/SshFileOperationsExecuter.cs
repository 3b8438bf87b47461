using System;
using System.Threading.Tasks;

namespace Privobex.Agents.Ssh
{
    internal sealed partial class SshFileOperationsExecuter
    {
        /// <summary>
        /// Removes each directory over SFTP, in order; as with the local executer only empty
        /// directories can be removed, and a missing one is skipped.
        /// </summary>
        public async Task DeleteDirectoriesAsync(string[] directoryNames)
        {
            if (directoryNames == null)
                throw new ArgumentNullException(nameof(directoryNames));

            foreach (var d in directoryNames)
            {
                await this.session.Sftp.DeleteDirectoryAsync(d).ConfigureAwait(false);
            }
        }
    }
}
