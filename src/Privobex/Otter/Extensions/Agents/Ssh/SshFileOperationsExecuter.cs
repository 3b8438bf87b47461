/*
 * Carries out file-system operations on a Linux host through an SSH session. Metadata, listings,
 * renames, deletes, modes and streams go over SFTP. Copies, directory clears and zip archives run
 * as shell commands on the remote host. Every path placed in a command is wrapped in double quotes
 * after EscapeQuoted. A non-zero exit code from any such command becomes an IOException. Long
 * argument lists are split by ExecuteCommandArgs across several commands. Listings come from a
 * recursive SFTP walk that GetFileSystemInfosAsync then filters through a masking context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Privobex.IO;
using Privobex.Agents.Ssh;
using SshSession = Privobex.Agents.Ssh.Libssh2.Libssh2Session;

namespace Privobex.Otter.Extensions.Agents.Ssh
{
    internal sealed class SshFileOperationsExecuter : ILinuxFileOperationsExecuter
    {
        private SshSession session;
        private string tempPath;

        public SshFileOperationsExecuter(SshSession session, string tempPath)
        {
            this.session = session;
            this.tempPath = AH.CoalesceString(tempPath, "/tmp/otter");
        }

        public char DirectorySeparator => '/';
        public string NewLine => "\n";
        public string CombinePath(string path1, string path2) => PathEx.Combine('/', path1, path2);
        /// <summary>
        /// A directory at the path is reported as FileNotFoundException, so callers cannot mistake
        /// it for a file.
        /// </summary>
        public async Task<SlimFileInfo> GetFileInfoAsync(string path)
        {
            var result = await this.session.Sftp.GetFileInfoAsync(path).ConfigureAwait(false);
            if (!result.IsDirectory)
                return new SlimFileInfo(result.FullName, result.ModifiedTime, result.Size, FileAttributes.Normal);
            else
                throw new FileNotFoundException();
        }
        public async Task<SlimDirectoryInfo> GetDirectoryInfoAsync(string path)
        {
            // Mirrors GetFileInfoAsync: a file at the path raises FileNotFoundException because it
            // is not a directory.
            var result = await this.session.Sftp.GetFileInfoAsync(path).ConfigureAwait(false);
            if (result.IsDirectory)
                return new SlimDirectoryInfo(result.FullName, result.ModifiedTime, FileAttributes.Directory);
            else
                throw new FileNotFoundException();
        }
        public async Task<bool> FileExistsAsync(string path)
        {
            // Only FileNotFoundException becomes false, which includes a directory at the path.
            // Any other exception from the SFTP call propagates.
            try
            {
                await this.GetFileInfoAsync(path).ConfigureAwait(false);
                return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }
        public async Task<bool> DirectoryExistsAsync(string path)
        {
            try
            {
                await this.GetDirectoryInfoAsync(path).ConfigureAwait(false);
                return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }
        public async Task DeleteFilesAsync(string[] fileNames)
        {
            if (fileNames == null)
                throw new ArgumentNullException(nameof(fileNames));

            // Deletes run one at a time in array order; if one fails, later names are not
            // attempted.
            foreach (var fileName in fileNames)
                await this.session.Sftp.DeleteFileAsync(fileName).ConfigureAwait(false);
        }
        public async Task DeleteDirectoriesAsync(string[] directoryNames)
        {
            if (directoryNames == null)
                throw new ArgumentNullException(nameof(directoryNames));

            foreach (var directoryName in directoryNames)
                await this.session.Sftp.DeleteDirectoryAsync(directoryName).ConfigureAwait(false);
        }
        public Task MoveFileAsync(string sourceFileName, string targetFileName, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourceFileName))
                throw new ArgumentNullException(nameof(sourceFileName));

            if (string.IsNullOrEmpty(targetFileName))
                throw new ArgumentNullException(nameof(targetFileName));

            // An SFTP rename, so the file is moved on the remote host without copying its contents
            // through this process.
            return this.session.Sftp.RenameAsync(sourceFileName, targetFileName, overwrite);
        }
        public Task MoveDirectoryAsync(string sourceDirName, string destDirName)
        {
            if (string.IsNullOrEmpty(sourceDirName))
                throw new ArgumentNullException(nameof(sourceDirName));
            if (string.IsNullOrEmpty(destDirName))
                throw new ArgumentNullException(nameof(destDirName));

            // Directories are never renamed over an existing target, since overwrite is always
            // passed as false.
            return this.session.Sftp.RenameAsync(sourceDirName, destDirName, false);
        }
        public async Task<FileAttributes> GetAttributesAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            var result = await this.session.Sftp.GetFileInfoAsync(path).ConfigureAwait(false);
            // Only Directory or Normal is reported; other attributes are not derived from the SFTP
            // info.
            return result.IsDirectory ? FileAttributes.Directory : FileAttributes.Normal;
        }
        public Task SetAttributesAsync(string path, FileAttributes fileAttributes)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            return Task.FromResult<object>(null);
        }
        public Task SetFileModeAsync(string path, int posixFileMode)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            // Null is passed for the time so that only the mode is given.
            return this.session.Sftp.SetFileInfoAsync(path, null, new PosixFileMode(posixFileMode));
        }
        public Task SetLastWriteTimeAsync(string path, DateTime lastModified)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            // Null is passed for the mode so that only the modification time is given.
            return this.session.Sftp.SetFileInfoAsync(path, lastModified, null);
        }
        public Task CreateDirectoryAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            return this.session.Sftp.CreateDirectoryAsync(path);
        }
        public Task CreateDirectoryAsync(string path, int posixFileMode)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            return this.session.Sftp.CreateDirectoryAsync(path, new PosixFileMode(posixFileMode));
        }
        public Task<Stream> OpenFileAsync(string path, FileMode fileMode, FileAccess fileAccess)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            return this.session.Sftp.OpenAsync(path, fileAccess, fileMode);
        }
        public Task<Stream> OpenFileAsync(string path, FileMode fileMode, FileAccess fileAccess, int posixFileMode)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            return this.session.Sftp.OpenAsync(path, fileAccess, fileMode, new PosixFileMode(posixFileMode));
        }
        /// <summary>
        /// Returns directories and regular files under path, recursing when the mask asks for it.
        /// The mask is tested against each entry's path relative to path.
        /// </summary>
        public async Task<IList<Privobex.IO.SlimFileSystemInfo>> GetFileSystemInfosAsync(string path, Privobex.IO.MaskingContext mask)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            if (mask == null)
                throw new ArgumentNullException(nameof(mask));

            var allResults = new List<Privobex.IO.SlimFileSystemInfo>();
            await this.ListDirectoryInternalAsync(path, allResults, mask.Recurse).ConfigureAwait(false);
            if (mask.MatchAll)
                return allResults;

            var filteredResults = new List<Privobex.IO.SlimFileSystemInfo>();
            foreach (var result in allResults)
            {
                // Strips the requested path and any leading slashes. For path "/srv", the entry
                // "/srv/logs/a.txt" is tested as "logs/a.txt".
                var relativePath = result.FullName.Substring(path.Length).TrimStart('/');
                if (mask.IsMatch(relativePath))
                    filteredResults.Add(result);
            }

            return filteredResults;
        }
        public Task CopyFileAsync(string sourcePath, string targetPath, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourcePath))
                throw new ArgumentNullException(nameof(sourcePath));
            if (string.IsNullOrEmpty(targetPath))
                throw new ArgumentNullException(nameof(targetPath));

            // -T makes cp treat the target as the file name itself rather than a directory to copy
            // into. -n stops it from replacing an existing target.
            var command = "cp -T ";
            if (!overwrite)
                command += "-n ";
            // With overwrite false, copying "/a b" to "/c" builds: cp -T -n "/a b" "/c".
            command = command + '"' + EscapeQuoted(sourcePath) + "\" \"" + EscapeQuoted(targetPath) + '"';

            return this.ExecuteCommand(command);
        }
        /// <summary>
        /// Removes what is inside the directory but keeps the directory itself.
        /// </summary>
        public Task ClearDirectoryAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            var command = path;
            if (!command.EndsWith("/"))
                command += "/";

            // The trailing slash ensures the glob matches entries inside the directory. The *
            // stays outside the quotes so the remote shell expands it. For "/data" the command is:
            // rm -rf "/data/"*.
            return this.ExecuteCommand("rm -rf \"" + EscapeQuoted(command) + "\"*");
        }
        /// <summary>
        /// Copies each source name to the destination name at the same index, relative to the two
        /// directories. createDirectory makes the destination directories first.
        /// </summary>
        public async Task FileCopyBatchAsync(string sourceDirName, string[] sourceFileNames, string destDirName, string[] destFileNames, bool overwrite, bool createDirectory)
        {
            if (string.IsNullOrEmpty(sourceDirName))
                throw new ArgumentNullException(nameof(sourceDirName));
            if (sourceFileNames == null)
                throw new ArgumentNullException(nameof(sourceFileNames));
            if (string.IsNullOrEmpty(destDirName))
                throw new ArgumentNullException(nameof(destDirName));
            if (destFileNames == null)
                throw new ArgumentNullException(nameof(destFileNames));
            if (sourceFileNames.Length != destFileNames.Length)
                throw new ArgumentException("Length of sourceFileNames does not match length of destFileNames.");

            // When every destination name equals its source and none is empty, all files are
            // copied with a few batched shell commands instead of one command per file.
            if (sourceFileNames.SequenceEqual(destFileNames) && !sourceFileNames.Any(string.IsNullOrEmpty))
            {
                // use the fast approach if the file names are the same
                await this.FileCopyBatchFastAsync(sourceDirName, destDirName, sourceFileNames, overwrite, createDirectory).ConfigureAwait(false);
                return;
            }

            if (createDirectory)
                await this.CreateDirectoryAsync(destDirName).ConfigureAwait(false);

            // Names are checked one at a time inside the loop. A null or empty entry therefore
            // throws only after the files before it have been copied.
            for (int i = 0; i < sourceFileNames.Length; i++)
            {
                var source = sourceFileNames[i];
                if (string.IsNullOrEmpty(source))
                    throw new ArgumentException("Null or empty source file name was specified.");
                var dest = destFileNames[i];
                if (string.IsNullOrEmpty(dest))
                    throw new ArgumentException("Null or empty destination file name was specified.");

                // Each destination name may contain subfolders, so its own parent directory is
                // created before the copy.
                if (createDirectory)
                    await this.CreateDirectoryAsync(PathEx.GetDirectoryName(this.CombinePath(destDirName, dest))).ConfigureAwait(false);

                await this.CopyFileAsync(this.CombinePath(sourceDirName, source), this.CombinePath(destDirName, dest), overwrite).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Copies files that keep the same relative names in both directories, using mkdir -p and
        /// cp --parents over batched arguments.
        /// </summary>
        private async Task FileCopyBatchFastAsync(string sourceDirName, string destDirName, string[] fileNames, bool overwrite, bool createDirectory)
        {
            if (createDirectory)
            {
                // The destination root plus each file's parent, with duplicates removed. For dest
                // "/d" and files "a/b.txt" and "c.txt" the list is "/d", "/d/a".
                var dirList = new[] { destDirName }.Concat(fileNames.Select(f => PathEx.GetDirectoryName(this.CombinePath(destDirName, f)))).Distinct();
                await this.ExecuteCommandArgs("mkdir -p", dirList).ConfigureAwait(false);
            }

            // Changing into the source directory first lets --parents recreate each relative name,
            // such as "a/b.txt", under the destination. -t names the destination before the file
            // arguments are appended.
            var cmd = "cd \"" + EscapeQuoted(sourceDirName) + "\" && cp --parents -t \"" + EscapeQuoted(destDirName) + '"';
            if (!overwrite)
                cmd += " -n";

            await this.ExecuteCommandArgs(cmd, fileNames).ConfigureAwait(false);
        }
        public Task<string> GetBaseWorkingDirectoryAsync() => Task.FromResult(this.tempPath);
        public async Task CreateZipFileAsync(string sourcePath, string targetFileName)
        {
            if (string.IsNullOrEmpty(sourcePath))
                throw new ArgumentNullException(nameof(sourcePath));
            if (string.IsNullOrEmpty(targetFileName))
                throw new ArgumentNullException(nameof(targetFileName));

            // The && means zip runs only when cd succeeds; -r recurses and -y stores symbolic
            // links as links rather than their targets.
            var command = "cd \"" + EscapeQuoted(sourcePath) + "\" && zip -ry \"" + EscapeQuoted(targetFileName) + "\" *";
            // This runs the command directly rather than through ExecuteCommand. A non-zero exit
            // therefore reports only the error lines joined by spaces.
            var result = await this.session.ExecuteCommandAsync(command, CancellationToken.None).ConfigureAwait(false);
            if (result.ExitCode != 0)
                throw new IOException(string.Join(" ", result.Error));
        }
        public async Task ExtractZipFileAsync(string sourceFileName, string targetPath, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourceFileName))
                throw new ArgumentNullException(nameof(sourceFileName));
            if (string.IsNullOrEmpty(targetPath))
                throw new ArgumentNullException(nameof(targetPath));

            // -o overwrites existing files and -n keeps them, chosen by the overwrite argument.
            var result = await this.session.ExecuteCommandAsync("unzip " + (overwrite ? "-o" : "-n") + " \"" + EscapeQuoted(sourceFileName) + "\" -d \"" + EscapeQuoted(targetPath) + '"', CancellationToken.None).ConfigureAwait(false);
            if (result.ExitCode != 0)
                throw new IOException(string.Join(" ", result.Error));
        }
        /// <summary>
        /// Only the Overwrite flag of the options is used; every other flag has no effect on
        /// extraction.
        /// </summary>
        public Task ExtractZipFileAsync(string sourceFileName, string targetPath, FileCreationOptions options) => this.ExtractZipFileAsync(sourceFileName, targetPath, options.HasFlag(FileCreationOptions.Overwrite));

        /// <summary>
        /// Prefixes each character that keeps a special meaning inside POSIX double quotes with a
        /// backslash: quote, backslash, dollar and backquote. For example, a"$b becomes a\"\$b.
        /// Null or empty input is returned unchanged.
        /// </summary>
        internal static string EscapeQuoted(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                if (c == '"' || c == '\\' || c == '$' || c == '`')
                    builder.Append('\\');
                builder.Append(c);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Appends every entry of one directory before descending, so the list holds a directory's
        /// entries followed by each subdirectory's contents, depth first.
        /// </summary>
        private async Task ListDirectoryInternalAsync(string path, List<SlimFileSystemInfo> list, bool recursive)
        {
            var result = await this.session.Sftp.ListDirectoryAsync(path).ConfigureAwait(false);
            foreach (var entry in result)
            {
                // Entries that are neither directories nor regular files are left out of the
                // results.
                if (entry.IsDirectory || entry.IsRegularFile)
                    list.Add(Convert(entry));
            }

            if (recursive)
            {
                foreach (var entry in result)
                {
                    // Recursion follows directory entries only, after all of this level's entries
                    // have been added.
                    if (entry.IsDirectory)
                        await this.ListDirectoryInternalAsync(entry.FullName, list, true).ConfigureAwait(false);
                }
            }
        }

        private static SlimFileSystemInfo Convert(SftpFileInfo info)
        {
            if (info.IsDirectory)
                return new SlimDirectoryInfo(info.FullName, info.ModifiedTime, FileAttributes.Directory);
            else
                return new SlimFileInfo(info.FullName, info.ModifiedTime, info.Size, FileAttributes.Normal);
        }
        /// <summary>
        /// Runs a shell command and ignores its output. A non-zero exit throws IOException with the
        /// trimmed error text. If that text is empty, the message gives the command and the exit
        /// code instead.
        /// </summary>
        private async Task ExecuteCommand(string command)
        {
            var result = await this.session.ExecuteCommandAsync(command, CancellationToken.None).ConfigureAwait(false);
            if (result.ExitCode != 0)
            {
                var message = string.Join(Environment.NewLine, result.Error).Trim();
                if (!string.IsNullOrEmpty(message))
                    throw new IOException("Error executing command: " + message);
                else
                    throw new IOException($"Error executing command \"{command}\": exit code {result.ExitCode}");
            }
        }
        /// <summary>
        /// Appends each argument quoted and escaped after the base command. Whenever the text grows
        /// past 10000 characters, it runs what it has and starts again from the base command. One
        /// command can exceed the limit by the length of its last argument.
        /// </summary>
        private async Task ExecuteCommandArgs(string command, IEnumerable<string> args)
        {
            var anythingAdded = false;

            var builder = new StringBuilder(command);
            foreach (var arg in args)
            {
                builder.Append(" \"" + EscapeQuoted(arg) + '"');
                anythingAdded = true;
                if (builder.Length > 10000)
                {
                    await this.ExecuteCommand(builder.ToString()).ConfigureAwait(false);
                    builder.Clear().Append(command);
                    anythingAdded = false;
                }
            }

            // Skips the final run when the last batch got no arguments, so the bare base command
            // is never executed on its own.
            if (anythingAdded)
                await this.ExecuteCommand(builder.ToString()).ConfigureAwait(false);
        }
    }
}
