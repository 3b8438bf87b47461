using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Privobex.IO;

namespace Privobex.Agents
{
    /// <summary>
    /// File system operations on a machine (this one, an agent, an SSH host); paths are that machine's.
    /// </summary>
    public interface IFileOperationsExecuter
    {
        /// <summary>
        /// The separator of the target machine, which can differ from the local one; join paths
        /// with CombinePath.
        /// </summary>
        char DirectorySeparator { get; }
        string NewLine { get; }

        string CombinePath(string path1, string path2);
        Task<SlimDirectoryInfo> GetDirectoryInfoAsync(string path);
        Task<IList<SlimFileSystemInfo>> GetFileSystemInfosAsync(string path, MaskingContext mask);
        Task<SlimFileInfo> GetFileInfoAsync(string path);
        Task<bool> FileExistsAsync(string path);
        Task<bool> DirectoryExistsAsync(string path);
        Task CreateDirectoryAsync(string path);
        Task DeleteFilesAsync(string[] fileNames);
        Task ClearDirectoryAsync(string path);
        Task DeleteDirectoriesAsync(string[] directoryNames);
        /// <summary>
        /// The caller owns the returned stream and must dispose it.
        /// </summary>
        Task<Stream> OpenFileAsync(string path, FileMode fileMode, FileAccess fileAccess);
        Task SetAttributesAsync(string path, FileAttributes fileAttributes);
        Task SetLastWriteTimeAsync(string path, DateTime lastModified);
        Task<FileAttributes> GetAttributesAsync(string path);
        /// <summary>
        /// The two file name arrays are paired by index and must be the same length.
        /// </summary>
        Task FileCopyBatchAsync(string sourceDirName, string[] sourceFileNames, string destDirName, string[] destFileNames, bool overwrite, bool createDirectory);
        Task MoveDirectoryAsync(string sourceDirName, string destDirName);
        Task MoveFileAsync(string sourceFileName, string targetFileName, bool overwrite);
        Task<string> GetBaseWorkingDirectoryAsync();
        Task CreateZipFileAsync(string sourcePath, string targetFileName);
        Task ExtractZipFileAsync(string sourceFileName, string targetPath, bool overwrite);
        Task CopyFileAsync(string sourcePath, string targetPath, bool overwrite);
    }

    /// <summary>
    /// File operations on a POSIX machine, where files and directories carry a permission mode.
    /// </summary>
    public interface ILinuxFileOperationsExecuter : IFileOperationsExecuter
    {
        /// <summary>
        /// The mode holds the POSIX permission bits; rwxr-xr-x, octal 755, is 493.
        /// </summary>
        Task SetFileModeAsync(string path, int posixFileMode);
        Task CreateDirectoryAsync(string path, int posixFileMode);
        Task<Stream> OpenFileAsync(string path, FileMode fileMode, FileAccess fileAccess, int posixFileMode);
    }
}
