using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents.Ssh.Libssh2;
using Privobex.IO;

namespace Privobex.Agents.Ssh
{
    /// <summary>
    /// Executes agent operations on SSH.
    /// </summary>
    public sealed class SshAgentClient : IDisposable, IRemoteProcessExecuter
    {
        /// <summary>
        /// Owned by this client; Dispose releases it, and every executer and process created from
        /// this client shares it.
        /// </summary>
        private readonly Libssh2Session session;
        /// <summary>
        /// Guards Dispose so the session is released at most once.
        /// </summary>
        private bool disposed;

        private SshAgentClient(Libssh2Session session, string tempPath)
        {
            this.session = session;
            this.TempPath = tempPath;
        }

        /// <summary>
        /// Gets the temporary path that will be used to store inedoagenttmp files for this connection.
        /// </summary>
        public string TempPath { get; }

        /// <summary>
        /// Connects to an SSH server and returns an instance of the <see cref="SshAgentClient"/> class.
        /// </summary>
        /// <returns>An instance of the <see cref="SshAgentClient"/> class.</returns>
        public static async Task<SshAgentClient> ConnectAsync(
            SshConnectionInfo connectionInfo,
            CancellationToken cancellationToken = default)
        {
            if (connectionInfo == null)
                throw new ArgumentNullException(nameof(connectionInfo));

            // Credentials are passed to the session connect call; Timeout on the connection info
            // is not used here.
            var session = await Libssh2Session
                .ConnectAsync(new SshHostAddress(connectionInfo.HostName, connectionInfo.Port), connectionInfo.Credentials, cancellationToken)
                .ConfigureAwait(false);
            return new SshAgentClient(session,
                connectionInfo.TempPath
            );
        }

        /// <summary>
        /// Returns an <see cref="ILinuxFileOperationsExecuter"/> that can be used to execute file system operations on the remote machine.
        /// </summary>
        /// <returns>An instance of the <see cref="ILinuxFileOperationsExecuter"/> interface.</returns>
        public ILinuxFileOperationsExecuter GetFileOps()
        {
            // A new executer is created on each call, but all of them share this client's single
            // session, so they are unusable once the client is disposed.
            return new SshFileOperationsExecuter(this.session, this.TempPath);
        }
        /// <summary>
        /// Creates an <see cref="IRemoteProcess"/> that can be used to execute the specified process on the remote machine.
        /// </summary>
        /// <param name="startInfo">Information that describes the remote process.</param>
        /// <returns>An instance of the <see cref="IRemoteProcess"/> interface.</returns>
        public IRemoteProcess CreateProcess(RemoteProcessStartInfo startInfo)
        {
            if (startInfo == null)
                throw new ArgumentNullException(nameof(startInfo));

            return new SshProcess(startInfo, this.session);
        }
        /// <summary>
        /// Gets the specified environment variable value. Returns null if it does not exist.
        /// </summary>
        /// <param name="name">The environment variable name.</param>
        /// <returns>The environment variable value if it exists; otherwise null.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null or empty.</exception>
        public async Task<string> GetEnvironmentVariableValueAsync(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            // The name is quoted so shell characters in it are taken literally by printenv.
            var result = await this.session.ExecuteCommandAsync("printenv " + SshFileOperationsExecuter.QuoteArgument(name)).ConfigureAwait(false);
            // printenv exits with a nonzero code when the variable is unset. A set but empty
            // variable also comes back as null, because its empty first output line is mapped to
            // null.
            return result.ExitCode == 0 ? AH.NullIf(result.Output.FirstOrDefault(), string.Empty) : null;
        }

        /// <summary>
        /// Falls back to the name "Linux" when lsb_release is missing, fails, or prints no
        /// Description line. The exit code is not checked.
        /// </summary>
        public async Task<AgentEnvironmentInfo> GetEnvironmentInfoAsync()
        {
            string osName = "Linux";

            var result = await this.session.ExecuteCommandAsync("lsb_release -a").ConfigureAwait(false);
            foreach (var line in result.Output)
            {
                if (line.StartsWith("Description:"))
                {
                    // For "Description:\tUbuntu 20.04 LTS", the tab is trimmed and osName becomes
                    // "Ubuntu 20.04 LTS".
                    osName = line.Substring("Description:".Length).Trim();
                    break;
                }
            }

            return new AgentEnvironmentInfo(this.TempPath, PrivobexAgentPlatform.Unix, osName);
        }

        public void Dispose()
        {
            if (!disposed)
            {
                this.session.Dispose();
                disposed = true;
            }
        }
    }

    /// <summary>
    /// Executes file and directory operations on a remote file system over SFTP.
    /// </summary>
    internal abstract class SftpChannel
    {
        internal SftpChannel()
        {
        }

        /// <summary>
        /// Opens a file at the specified path with the specified mode and access.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="fileAccess">The file access.</param>
        /// <param name="fileMode">The file mode.</param>
        /// <param name="permissions">The POSIX permissions (e.g. 755).</param>
        /// <returns>An open file stream.</returns>
        public abstract Task<Stream> OpenAsync(string fileName, FileAccess fileAccess, FileMode fileMode, PosixFileMode permissions);
        /// <summary>
        /// Gets information about all entries in a directory.
        /// </summary>
        /// <param name="directoryName">The full path to the directory.</param>
        /// <returns>Information about all entries in the directory.</returns>
        public abstract Task<IList<SftpFileInfo>> ListDirectoryAsync(string directoryName);
        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="fileName">The full path to the file.</param>
        /// <returns>A task object.</returns>
        public abstract Task DeleteFileAsync(string fileName);
        /// <summary>
        /// Creates a directory at the specified path.
        /// </summary>
        /// <param name="path">The full path to the directory.</param>
        /// <param name="mode">POSIX file mode to set for directory.</param>
        /// <returns>A task object.</returns>
        public abstract Task CreateDirectoryAsync(string path, PosixFileMode mode);
        /// <summary>
        /// Deletes the specified (empty) directory.
        /// </summary>
        /// <param name="path">The full path to the directory.</param>
        /// <returns>A task object.</returns>
        public abstract Task DeleteDirectoryAsync(string path);
        /// <summary>
        /// Renames the specified source path to a target path.
        /// </summary>
        /// <param name="sourceFileName">The full path to the source file or directory.</param>
        /// <param name="targetFileName">The target path to rename to.</param>
        /// <param name="overwrite">True to overwrite an existing file or directory with the target path; otherwise false.</param>
        /// <returns>A task object.</returns>
        public abstract Task RenameAsync(string sourceFileName, string targetFileName, bool overwrite);
        /// <summary>
        /// Gets stat information about the specified path.
        /// </summary>
        /// <param name="path">The full path to get info for.</param>
        /// <returns>Information about the specified file or directory.</returns>
        public abstract Task<SftpFileInfo> GetFileInfoAsync(string path);
        /// <summary>
        /// Sets the specified file or directory information.
        /// </summary>
        /// <param name="path">The full path to the file or directory.</param>
        /// <param name="modifiedTime">The last modified time to set.</param>
        /// <param name="mode">POSIX file mode to set.</param>
        /// <returns>A task object.</returns>
        public abstract Task SetFileInfoAsync(string path, DateTime? modifiedTime, PosixFileMode? mode);

        /// <summary>
        /// Opens a file at the specified path with the specified mode and access using 755 permissions.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="fileAccess">The file access.</param>
        /// <param name="fileMode">The file mode.</param>
        /// <returns>An open file stream.</returns>
        public Task<Stream> OpenAsync(string fileName, FileAccess fileAccess, FileMode fileMode)
        {
            // FromDecimal(755) takes the digits as written, so the result is rwxr-xr-x and not
            // decimal 755.
            return this.OpenAsync(fileName, fileAccess, fileMode, PosixFileMode.FromDecimal(755));
        }
        /// <summary>
        /// Creates a directory at the specified path.
        /// </summary>
        /// <param name="path">The full path to the directory.</param>
        /// <returns>A task object.</returns>
        public Task CreateDirectoryAsync(string path)
        {
            return this.CreateDirectoryAsync(path, PosixFileMode.FromDecimal(755));
        }

        /// <summary>
        /// Trailing slashes are removed first, so "/a/b/" gives "/a". A path with no slash, or with
        /// only a leading one such as "/a", gives null rather than "/".
        /// </summary>
        protected static string GetParentDirectory(string path)
        {
            path = path.TrimEnd('/');
            int i = path.LastIndexOf('/');
            return i > 0 ? path.Substring(0, i) : null;
        }

        protected string CombinePath(string path1, string path2)
        {
            // Adds a separator only when path1 does not already end with one, so "/a" + "b" and
            // "/a/" + "b" both give "/a/b".
            return !path1.EndsWith("/") ? (path1 + "/" + path2) : (path1 + path2);
        }
    }

    /// <summary>
    /// Contains information an file or directory stat info.
    /// </summary>
    internal sealed class SftpFileInfo
    {
        internal SftpFileInfo(string fullName, Libssh2.NativeMethods.SFTP_ATTRIBUTES attrs)
        {
            // The SFTP permissions field holds both the file type bits and the permission bits.
            var permissions = (int)attrs.permissions;

            this.FullName = fullName;
            this.Size = attrs.filesize;
            this.Uid = (int)attrs.uid;
            this.Gid = (int)attrs.gid;
            // The low nine bits are the rwx permissions for user, group and other. The setuid,
            // setgid and sticky bits are dropped.
            this.Mode = new PosixFileMode(permissions & 0b111_111_111);
            // Masks the four POSIX file type bits (S_IFMT). 0100000... octal 040000 is a
            // directory; 0b1000... octal 0100000 is a regular file. Symlinks and other types leave
            // both flags false.
            this.IsDirectory = (permissions & 0b1111_000_000_000_000) == 0b0100_000_000_000_000;
            this.IsRegularFile = (permissions & 0b1111_000_000_000_000) == 0b1000_000_000_000_000;
            // mtime is carried as 32 bits and read back as unsigned in FromUnixTime, so values up
            // to 2^32-1 seconds after 1970 stay positive.
            this.ModifiedTime = FromUnixTime((int)attrs.mtime);
        }

        /// <summary>
        /// Gets the full path of the file or directory.
        /// </summary>
        public string FullName { get; }
        /// <summary>
        /// Gets the size in bytes.
        /// </summary>
        public long Size { get; }
        /// <summary>
        /// Gets UID of owner.
        /// </summary>
        public int Uid { get; }
        /// <summary>
        /// Gets GID of owner.
        /// </summary>
        public int Gid { get; }
        /// <summary>
        /// Gets POSIX file permissions.
        /// </summary>
        public PosixFileMode Mode { get; }
        /// <summary>
        /// Gets a value indicating whether this entry is a directory.
        /// </summary>
        public bool IsDirectory { get; }
        /// <summary>
        /// Gets a value indicating whether this entry is a regular file.
        /// </summary>
        public bool IsRegularFile { get; }
        /// <summary>
        /// Gets the last modified time (UTC).
        /// </summary>
        public DateTime ModifiedTime { get; }

        public override string ToString()
        {
            return this.FullName;
        }

        public static DateTime FromUnixTime(int time)
        {
            // The cast to uint makes a negative int stand for a time after 2038 instead of before
            // 1970. For example, -1 becomes 4294967295 seconds.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds((uint)time);
        }

        public static int ToUnixTime(DateTime time)
        {
            // The inverse of FromUnixTime: seconds are truncated and wrapped to 32 bits. Times
            // before 1970 or after 2106 wrap, and the method does not throw for them.
            return (int)(uint)time.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }

    /// <summary>
    /// Contains information necessary to connect to an SSH host.
    /// </summary>
    public sealed class SshConnectionInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SshConnectionInfo"/> class.
        /// </summary>
        /// <param name="hostName">The name or IP address of the remote host to connect to.</param>
        /// <param name="tempPath">The temporary path that will be used to store inedoagenttmp files.</param>
        /// <param name="credentials">The credentials to use when logging in.</param>
        /// <param name="timeout">The connection timeout.</param>
        /// <param name="port">The port to connect to.</param>
        public SshConnectionInfo(string hostName, string tempPath, SshCredentials credentials, TimeSpan? timeout = null, int port = 22)
        {
            if (string.IsNullOrEmpty(hostName))
                throw new ArgumentNullException(nameof(hostName));
            if (string.IsNullOrEmpty(tempPath))
                throw new ArgumentNullException(nameof(tempPath));

            this.HostName = hostName;
            this.TempPath = tempPath;
            this.Timeout = timeout;
            this.Port = port;
            // Timeout and port are not validated; only host, temp path and credentials are
            // required.
            this.Credentials = credentials ?? throw new ArgumentNullException(nameof(credentials));
        }

        /// <summary>
        /// Gets the name of IP address of the SSH host to connect to.
        /// </summary>
        public string HostName { get; }
        /// <summary>
        /// Gets the temporary path that will be used to store inedoagenttmp files for this connection.
        /// </summary>
        public string TempPath { get; }
        /// <summary>
        /// Get the connection timeout.
        /// </summary>
        public TimeSpan? Timeout { get; }
        /// <summary>
        /// Gets the port to connect to.
        /// </summary>
        public int Port { get; }
        /// <summary>
        /// Gets the credentials used to log in.
        /// </summary>
        public SshCredentials Credentials { get; }
    }

    /// <summary>
    /// Contains information about the result of an SSH result.
    /// </summary>
    internal sealed class SshCommandResult
    {
        internal SshCommandResult(int exitCode, List<string> output, List<string> error)
        {
            this.ExitCode = exitCode;
            // Wraps the given lists without copying them, so the caller must not change them
            // afterwards.
            this.Output = output.AsReadOnly();
            this.Error = error.AsReadOnly();
        }

        /// <summary>
        /// Gets the exit code.
        /// </summary>
        public int ExitCode { get; }
        /// <summary>
        /// Gets data output by the command.
        /// </summary>
        public ReadOnlyCollection<string> Output { get; }
        /// <summary>
        /// Gets data output by the command to stderr.
        /// </summary>
        public ReadOnlyCollection<string> Error { get; }
    }

    /// <summary>
    /// Contains credentials for SSH authentication.
    /// </summary>
    public abstract class SshCredentials
    {
        /// <summary>
        /// Validates that credentials are correct.
        /// </summary>
        /// <param name="session">LibSSH2 session object.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A task object.</returns>
        internal abstract Task ValidateAsync(Libssh2Session session, CancellationToken cancellationToken);
        /// <summary>
        /// The constructor is internal, so only types in this assembly can supply credential kinds.
        /// </summary>
        internal SshCredentials(string userName)
        {
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentNullException(nameof(userName));

            this.UserName = userName;
        }

        /// <summary>
        /// Gets the user name used for authentication.
        /// </summary>
        public string UserName { get; }
    }
    /// <summary>
    /// Contains a non-standard subset of file operations for speed and convenience.
    /// </summary>
    internal sealed partial class SshFileOperationsExecuter : ILinuxFileOperationsExecuter, IFileOperationsExecuter
    {
        private readonly Libssh2Session session;
        private readonly string tempPath;

        public SshFileOperationsExecuter(Libssh2Session session, string tempPath)
        {
            this.session = session;
            this.tempPath = tempPath;
        }

        public char DirectorySeparator { get; } = '/';
        public string NewLine { get; } = "\n";

        /// <summary>
        /// Unlike SftpChannel.CombinePath, this goes through PathEx with a fixed '/' separator.
        /// </summary>
        public string CombinePath(string path1, string path2) => PathEx.Combine('/', path1, path2);

        public async Task<SlimFileInfo> GetFileInfoAsync(string path)
        {
            var info = await this.session.Sftp.GetFileInfoAsync(path).ConfigureAwait(false);
            // A directory at a file path is reported as missing, so FileExistsAsync returns false
            // for directories.
            if (!info.IsDirectory)
                return new SlimFileInfo(info.FullName, info.ModifiedTime, info.Size, FileAttributes.Normal);
            else
                throw new FileNotFoundException();
        }
        public async Task<SlimDirectoryInfo> GetDirectoryInfoAsync(string path)
        {
            var info = await this.session.Sftp.GetFileInfoAsync(path).ConfigureAwait(false);
            if (info.IsDirectory)
                return new SlimDirectoryInfo(info.FullName, info.ModifiedTime, FileAttributes.Directory);
            else
                throw new FileNotFoundException();
        }
        /// <summary>
        /// Only FileNotFoundException means false. Other errors from the SFTP layer, such as a
        /// missing path reported by that layer, still propagate.
        /// </summary>
        public async Task<bool> FileExistsAsync(string path)
        {
            try
            {
                await GetFileInfoAsync(path).ConfigureAwait(false);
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
                await GetDirectoryInfoAsync(path).ConfigureAwait(false);
                return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes files one at a time in order. The first failure stops the loop and leaves the
        /// later files in place.
        /// </summary>
        public async Task DeleteFilesAsync(string[] fileNames)
        {
            if (fileNames == null)
                throw new ArgumentNullException(nameof(fileNames));

            foreach (var f in fileNames)
            {
                await this.session.Sftp.DeleteFileAsync(f).ConfigureAwait(false);
            }
        }
        public Task MoveFileAsync(string sourceFileName, string targetFileName, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourceFileName))
                throw new ArgumentNullException(nameof(sourceFileName));
            if (string.IsNullOrEmpty(targetFileName))
                throw new ArgumentNullException(nameof(targetFileName));

            return this.session.Sftp.RenameAsync(sourceFileName, targetFileName, overwrite);
        }
        public Task MoveDirectoryAsync(string sourceDirName, string destDirName)
        {
            if (string.IsNullOrEmpty(sourceDirName))
                throw new ArgumentNullException(nameof(sourceDirName));
            if (string.IsNullOrEmpty(destDirName))
                throw new ArgumentNullException(nameof(destDirName));

            // Directory moves never overwrite an existing target.
            return this.session.Sftp.RenameAsync(sourceDirName, destDirName, false);
        }
        public async Task<FileAttributes> GetAttributesAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            var info = await this.session.Sftp.GetFileInfoAsync(path).ConfigureAwait(false);
            return info.IsDirectory ? FileAttributes.Directory : FileAttributes.Normal;
        }
        /// <summary>
        /// Accepts the attributes and does nothing with them, because Windows file attributes have
        /// no direct SFTP equivalent here.
        /// </summary>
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

            return this.session.Sftp.SetFileInfoAsync(path, null, new PosixFileMode(posixFileMode));
        }
        public Task SetLastWriteTimeAsync(string path, DateTime lastModified)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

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
        public async Task<IList<SlimFileSystemInfo>> GetFileSystemInfosAsync(string path, MaskingContext mask)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            if (mask == null)
                throw new ArgumentNullException(nameof(mask));

            var list = new List<SlimFileSystemInfo>();

            // Collects the whole tree before filtering, so a masked listing still walks every
            // directory when Recurse is set.
            await this.ListDirectoryInternalAsync(path, list, mask.Recurse).ConfigureAwait(false);

            if (mask.MatchAll)
                return list;

            var filteredItems = new List<SlimFileSystemInfo>();

            foreach (var i in list)
            {
                // Mask matching works on paths relative to the requested root. For path "/opt/app"
                // and "/opt/app/bin/x", the name is "bin/x". This assumes every FullName starts
                // with path exactly as it was passed in.
                var name = i.FullName.Substring(path.Length).TrimStart('/');
                if (mask.IsMatch(name))
                    filteredItems.Add(i);
            }

            return filteredItems;
        }
        public Task CopyFileAsync(string sourcePath, string targetPath, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourcePath))
                throw new ArgumentNullException(nameof(sourcePath));
            if (string.IsNullOrEmpty(targetPath))
                throw new ArgumentNullException(nameof(targetPath));

            // -T treats the target as a file name even if a directory with that name exists. -n
            // makes an existing target be skipped silently rather than fail.
            string command = "cp -T ";
            if (!overwrite)
                command += "-n ";

            command += QuoteArgument(sourcePath) + " " + QuoteArgument(targetPath);

            return this.ExecuteCommand(command);
        }
        public Task ClearDirectoryAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            string directoryWithTrailingSlash = path;
            if (!directoryWithTrailingSlash.EndsWith("/"))
                directoryWithTrailingSlash += "/";

            // The * stays outside the quotes so the shell expands it. Dotfiles are not matched by
            // *, so hidden entries survive.
            var command = "rm -rf " + QuoteArgument(directoryWithTrailingSlash) + "*";

            return this.ExecuteCommand(command);
        }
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

            // Identical source and destination names allow one bulk cp --parents call. Mismatched
            // names, or any empty name, fall through to the per-file loop, which rejects empty
            // names with an exception.
            if (sourceFileNames.SequenceEqual(destFileNames) && !sourceFileNames.Any(string.IsNullOrEmpty))
            {
                await this.FileCopyBatchFastAsync(sourceDirName, destDirName, sourceFileNames, overwrite, createDirectory).ConfigureAwait(false);
                return;
            }

            if (createDirectory)
                await this.CreateDirectoryAsync(destDirName).ConfigureAwait(false);

            for (int i = 0; i < sourceFileNames.Length; ++i)
            {
                var si = sourceFileNames[i];
                if (string.IsNullOrEmpty(si))
                    throw new ArgumentException("Null or empty source file name was specified.");
                var di = destFileNames[i];
                if (string.IsNullOrEmpty(di))
                    throw new ArgumentException("Null or empty destination file name was specified.");

                if (createDirectory)
                    await this.CreateDirectoryAsync(PathEx.GetDirectoryName(this.CombinePath(destDirName, di))).ConfigureAwait(false);

                await this.CopyFileAsync(this.CombinePath(sourceDirName, si), this.CombinePath(destDirName, di), overwrite).ConfigureAwait(false);
            }
        }
        private async Task FileCopyBatchFastAsync(string sourceDirName, string destDirName, string[] fileNames, bool overwrite, bool createDirectory)
        {
            if (createDirectory)
            {
                // Starts from destDirName, adds each file's parent directory, and removes
                // duplicates so mkdir -p gets each path once.
                var dirs =
                    new[] { destDirName }.Concat(
                        from f in fileNames
                        let d = PathEx.GetDirectoryName(this.CombinePath(destDirName, f))
                        select d
                    )
                    .Distinct();

                await this.ExecuteCommandArgs("mkdir -p", dirs).ConfigureAwait(false);
            }

            // The cd makes each file name relative, so --parents recreates its subpath under
            // destDirName. The && stops the copy if the cd fails.
            var command = "cd " + QuoteArgument(sourceDirName) + " && cp --parents -t " + QuoteArgument(destDirName);
            if (!overwrite)
                command += " -n";

            // The file names are appended as quoted arguments, which may span several cp runs.
            await this.ExecuteCommandArgs(command, fileNames).ConfigureAwait(false);
        }
        public Task<string> GetBaseWorkingDirectoryAsync()
        {
            return Task.FromResult(this.tempPath);
        }
        public async Task CreateZipFileAsync(string sourcePath, string targetFileName)
        {
            if (string.IsNullOrEmpty(sourcePath))
                throw new ArgumentNullException(nameof(sourcePath));
            if (string.IsNullOrEmpty(targetFileName))
                throw new ArgumentNullException(nameof(targetFileName));

            // The glob skips dotfiles at the top level. -r recurses and -y stores symlinks as
            // links. With '&&', zip does not run if the cd fails; a nonzero exit from either
            // raises IOException.
            var command = "cd " + QuoteArgument(sourcePath) + " && zip -ry " + QuoteArgument(targetFileName) + " *";
            var result = await this.session.ExecuteCommandAsync(command).ConfigureAwait(false);
            if (result.ExitCode != 0)
                throw new IOException(string.Join(" ", result.Error));
        }
        public async Task ExtractZipFileAsync(string sourceFileName, string targetPath, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourceFileName))
                throw new ArgumentNullException(nameof(sourceFileName));
            if (string.IsNullOrEmpty(targetPath))
                throw new ArgumentNullException(nameof(targetPath));

            // -o overwrites existing files when overwrite is true; -n leaves them in place
            // otherwise.
            var result = await this.session.ExecuteCommandAsync($"unzip {(overwrite ? "-o" : "-n")} {QuoteArgument(sourceFileName)} -d {QuoteArgument(targetPath)}").ConfigureAwait(false);
            if (result.ExitCode != 0)
                throw new IOException(string.Join(" ", result.Error));
        }
        public Task ExtractZipFileAsync(string sourceFileName, string targetPath, FileCreationOptions options)
        {
            return this.ExtractZipFileAsync(sourceFileName, targetPath, (options & FileCreationOptions.OverwriteFiles) != 0);
        }

        /// <summary>
        /// Wraps the value in double quotes and escapes the four characters the shell still
        /// interprets inside them: " \ $ and `. For a"b the result is "a\"b". Null becomes "", an
        /// empty argument.
        /// </summary>
        internal static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            foreach (char c in value ?? string.Empty)
            {
                if (c == '"' || c == '\\' || c == '$' || c == '`')
                    builder.Append('\\');
                builder.Append(c);
            }

            return builder.Append('"').ToString();
        }

        private async Task ListDirectoryInternalAsync(string path, List<SlimFileSystemInfo> list, bool recursive)
        {
            var files = await this.session.Sftp.ListDirectoryAsync(path).ConfigureAwait(false);

            foreach (var f in files)
            {
                // Symlinks are left out of the listing and are never recursed into, so link loops
                // cannot cause endless recursion.
                if (f.IsDirectory || f.IsRegularFile) // skip symlinks and unknowns
                    list.Add(Convert(f));
            }

            // Directories are recursed only after all entries at this level are added, so the
            // listing is breadth-first per level and depth-first across levels.
            if (recursive)
            {
                foreach (var f in files)
                {
                    if (f.IsDirectory)
                        await this.ListDirectoryInternalAsync(f.FullName, list, true).ConfigureAwait(false);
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

        private async Task ExecuteCommand(string command)
        {
            var result = await this.session.ExecuteCommandAsync(command).ConfigureAwait(false);
            if (result.ExitCode != 0)
            {
                // stderr is preferred as the message. The command text appears only when stderr is
                // empty.
                var err = string.Join(Environment.NewLine, result.Error).Trim();
                if (!string.IsNullOrEmpty(err))
                    throw new IOException("Error executing command: " + err);
                else
                    throw new IOException($"Error executing command \"{command}\": exit code {result.ExitCode}");
            }
        }
        private async Task ExecuteCommandArgs(string command, IEnumerable<string> args)
        {
            bool anyArgs = false;

            var builder = new StringBuilder(command);
            foreach (var a in args)
            {
                builder.Append(" " + QuoteArgument(a));
                anyArgs = true;

                // Once the line passes 10,000 characters it is run and then restarted with the
                // base command, which keeps each shell command bounded. The argument that crossed
                // the limit stays in the batch just sent.
                if (builder.Length > 0x2710)
                {
                    await this.ExecuteCommand(builder.ToString()).ConfigureAwait(false);
                    builder.Clear().Append(command);
                    anyArgs = false;
                }
            }

            // Skips the final run when nothing was added since the last flush, so the base command
            // never runs with no arguments.
            if (anyArgs)
                await this.ExecuteCommand(builder.ToString()).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Splits byte chunks on LF and raises one callback per line. Partial lines are buffered across
    /// Write calls so a multibyte character split between chunks is decoded whole.
    /// </summary>
    internal sealed class LineDecoder
    {
        private readonly Encoding encoding;
        private readonly Action<string> lineDecoded;
        private readonly List<byte> remainder = new List<byte>();

        public LineDecoder(Action<string> lineDecoded, Encoding encoding)
        {
            this.lineDecoded = lineDecoded;
            this.encoding = encoding;
        }

        public void Write(IntPtr buffer, int count)
        {
            // Copied into managed memory first because the native buffer is only valid during this
            // call.
            if (count <= 0 || this.lineDecoded == null)
                return;

            Byte[] copy = new byte[count];
            System.Runtime.InteropServices.Marshal.Copy(buffer, copy, 0, count);

            Write(copy, 0, count);
        }
        public void Write(byte[] buffer, int offset, int count)
        {
            if (count == 0 || this.lineDecoded == null)
                return;

            int start = offset;
            var lines = new List<ArraySegment<byte>>();

            for (int i = offset; i < offset + count; i++)
            {
                if (buffer[i] == 10)
                {
                    // The LF is excluded from the line. A preceding CR stays at the end of the
                    // decoded text.
                    lines.Add(new ArraySegment<byte>(buffer, start, i - start));
                    start = i + 1;
                }
            }

            if (lines.Count > 0)
            {
                int firstLineIndex = 0;

                // The first line found completes the text left over from earlier chunks.
                if (this.remainder.Count > 0)
                {
                    this.remainder.AddRange(lines[0]);
                    this.lineDecoded(this.encoding.GetString(this.remainder.ToArray()));
                    this.remainder.Clear();
                    firstLineIndex = 1;
                }

                for (int i = firstLineIndex; i < lines.Count; i++)
                {
                    var line = lines[i];
                    this.lineDecoded(this.encoding.GetString(line.Array, line.Offset, line.Count));
                }
            }

            // The bytes after the last LF, or the whole chunk when it has none, wait here for the
            // next Write or for Flush.
            for (int i = start; i < offset + count; i++)
            {
                this.remainder.Add(buffer[i]);
            }
        }

        /// <summary>
        /// Emits any final line that had no closing LF. Call this once the stream ends.
        /// </summary>
        public void Flush()
        {
            if (this.remainder.Count > 0 && this.lineDecoded != null)
            {
                this.lineDecoded(this.encoding.GetString(this.remainder.ToArray()));
                this.remainder.Clear();
            }
        }
    }
}
