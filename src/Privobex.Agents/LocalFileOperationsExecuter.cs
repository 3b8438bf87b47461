using Privobex.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// Implements file system operations executed on the local machine.
    /// </summary>
    [Serializable]
    [Undisclosed]
    public class LocalFileOperationsExecuter : IFileOperationsExecuter
    {
        /// <summary>
        /// Gets the character used to separate directory levels in a path.
        /// </summary>
        public char DirectorySeparator => Path.DirectorySeparatorChar;
        /// <summary>
        /// Gets the character or characters used to separate lines.
        /// </summary>
        public string NewLine => Environment.NewLine;
        /// <summary>
        /// Combines the paths specified in the arguments.
        /// </summary>
        public string CombinePath(string path1, string path2)
        {
            return PathEx.Combine(path1, path2);
        }
        /// <summary>
        /// Copies a file from the source location to the target location, optionally overwriting the target file if it exists.
        /// </summary>
        public void CopyFile(string sourcePath, string targetPath, bool overwrite)
        {
            FileEx.Copy(sourcePath, targetPath, overwrite);
        }
        /// <summary>
        /// Returns file and size information for the specified directory.
        /// </summary>
        public SlimDirectoryInfo GetDirectoryInfo(string path)
        {
            return DirectoryEx.GetInfo(path);
        }
        /// <summary>
        /// Returns an array of <see cref="SlimFileSystemInfo"/> containing information about all files and subdirectories under the specified path.
        /// </summary>
        public IList<SlimFileSystemInfo> GetFileSystemInfos(string path, MaskingContext mask)
        {
            return DirectoryEx.GetFileSystemInfos(path, mask);
        }
        /// <summary>
        /// Returns information about a file.
        /// </summary>
        public SlimFileInfo GetFileInfo(string path)
        {
            return FileEx.GetInfo(path);
        }
        /// <summary>
        /// Returns true if a file exists at the specified path.
        /// </summary>
        public bool FileExists(string path)
        {
            return FileEx.Exists(path);
        }
        /// <summary>
        /// Returns true if a directory exists at the specified path.
        /// </summary>
        public bool DirectoryExists(string path)
        {
            return DirectoryEx.Exists(path);
        }
        /// <summary>
        /// Creates a directory at the specified path if it does not already exist.
        /// </summary>
        public void CreateDirectory(string path)
        {
            DirectoryEx.Create(path);
        }
        /// <summary>
        /// Deletes the specified files.
        /// </summary>
        public void DeleteFiles(string[] fileNames)
        {
            foreach (string fileName in fileNames)
                FileEx.Delete(fileName);
        }
        /// <summary>
        /// Deletes all files and subdirectories under the specified directory.
        /// </summary>
        public void ClearDirectory(string path)
        {
            DirectoryEx.Clear(path);
        }
        /// <summary>
        /// Deletes the specified directories if they are empty.
        /// </summary>
        public void DeleteDirectories(string[] directoryNames)
        {
            foreach (string dirName in directoryNames)
                DirectoryEx.Delete(dirName);
        }
        /// <summary>
        /// Copies the specified files.
        /// </summary>
        public void FileCopyBatch(string sourceDirName, string[] sourceFileNames, string destDirName, string[] destFileNames, bool overwrite, bool createDirectory)
        {
            // An empty directory name fails just as null does. The file arrays are checked for
            // null only, so an empty pair of arrays copies nothing.
            if (string.IsNullOrEmpty(sourceDirName))
                throw new ArgumentNullException("sourceDirName");

            if (sourceFileNames == null)
                throw new ArgumentNullException("sourceFileNames");

            if (string.IsNullOrEmpty(destDirName))
                throw new ArgumentNullException("destDirName");

            if (destFileNames == null)
                throw new ArgumentNullException("destFileNames");

            if (sourceFileNames.Length != destFileNames.Length)
                throw new ArgumentException("Source and destination file name arrays must be the same length.");

            // Creates the destination root once at the start; the parent of each file is created
            // again inside the loop for names that contain subpaths.
            if (createDirectory)
                this.CreateDirectory(destDirName);

            for (int i = 0; i < sourceFileNames.Length; i++)
            {
                string sourceFileName = this.CombinePath(sourceDirName, sourceFileNames[i]);

                string destFilePath = this.CombinePath(destDirName, destFileNames[i]);
                // A read-only target would make the overwriting copy fail, so the flag is cleared
                // first. This happens only when overwrite is set.
                if (this.FileExists(destFilePath) && overwrite)
                {
                    var destFileInfo = this.GetFileInfo(destFilePath);
                    if ((destFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        this.SetAttributes(destFilePath, destFileInfo.Attributes & ~FileAttributes.ReadOnly);
                }

                if (createDirectory)
                {
                    string destDirectory = PathEx.GetDirectoryName(destFilePath);
                    if (!string.IsNullOrEmpty(destDirectory))
                        this.CreateDirectory(destDirectory);
                }

                FileEx.Copy(sourceFileName, destFilePath, overwrite);
            }
        }
        /// <summary>
        /// Moves a directory from the source location to the target location.
        /// </summary>
        public void MoveDirectory(string sourceDirName, string destDirName)
        {
            DirectoryEx.Move(sourceDirName, destDirName);
        }
        /// <summary>
        /// Moves a file from the source location to the target location, optionally overwriting the target file if it exists.
        /// </summary>
        public void MoveFile(string sourceFileName, string targetFileName, bool overwrite)
        {
            FileEx.Move(sourceFileName, targetFileName, overwrite);
        }
        /// <summary>
        /// Returns the base working directory on this machine.
        /// </summary>
        public virtual string GetBaseWorkingDirectory()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Opens a file at a specified path with a specified mode, access and sharing option.
        /// </summary>
        public Stream OpenFile(string fileName, FileMode mode, FileAccess access)
        {
            return FileEx.Open(fileName, mode, access, FileShare.Read);
        }
        /// <summary>
        /// Sets the attributes for the specified file.
        /// </summary>
        public void SetAttributes(string path, FileAttributes fileAttributes)
        {
            FileEx.SetAttributes(path, fileAttributes);
        }
        /// <summary>
        /// Gets the attributes for the specified file.
        /// </summary>
        public FileAttributes GetAttributes(string path)
        {
            return FileEx.GetAttributes(path);
        }
        /// <summary>
        /// Sets the specified last modified value for the specified file.
        /// </summary>
        public void SetLastWriteTime(string path, DateTime lastModified)
        {
            FileEx.SetLastWriteTime(path, lastModified);
        }
        /// <summary>
        /// Extracts a ZIP archive.
        /// </summary>
        public void ExtractZipFile(string sourceFileName, string targetPath, bool overwrite)
        {
            CreateDirectory(targetPath);
            // The root is resolved before extraction so that every entry can be compared against
            // it. An empty target means the current directory.
            string rootPath = Path.GetFullPath(string.IsNullOrEmpty(targetPath) ? Environment.CurrentDirectory : targetPath);
            using (var zip = ZipFile.Open(sourceFileName, ZipArchiveMode.Read))
            {
                foreach (var entry in zip.Entries)
                {
                    // Entries ending in "/" are directories and are only created. Other entries
                    // are files written with CreateNew unless overwrite is set, so an existing
                    // file throws without it.
                    if (!entry.FullName.EndsWith("/"))
                    {
                        string filePath = PathEx.Combine(targetPath, entry.FullName.Replace('/', Path.DirectorySeparatorChar));
                        // Rejects entry names that resolve outside the target, such as "../x",
                        // before any file is opened.
                        EnsureWithinDirectory(rootPath, filePath, entry.FullName);
                        string parentDir = PathEx.GetDirectoryName(filePath);
                        if (!string.IsNullOrEmpty(parentDir))
                            CreateDirectory(parentDir);

                        using (var file = OpenFile(filePath, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write))
                        using (var zippedFile = entry.Open())
                        {
                            zippedFile.CopyTo(file);
                        }
                    }
                    else
                    {
                        string dir = PathEx.Combine(targetPath, entry.FullName.Replace('/', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar));
                        EnsureWithinDirectory(rootPath, dir, entry.FullName);
                        CreateDirectory(dir);
                    }
                }
            }
        }

        /// <summary>
        /// Comparison is ordinal and ignores case. The separator is appended so that "C:\out2" does
        /// not pass as lying inside "C:\out".
        /// </summary>
        private static void EnsureWithinDirectory(string rootPath, string path, string entryName)
        {
            string root = rootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!string.Equals(fullPath, root, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Zip entry \"" + entryName + "\" is outside of the target directory.");
        }

        /// <summary>
        /// Creates a ZIP archive from the specified path.
        /// </summary>
        public void CreateZipFile(string sourcePath, string targetFileName)
        {
            ZipFile.CreateFromDirectory(sourcePath, targetFileName);
        }

        /// <summary>
        /// These async forms run synchronously on the calling thread and return finished tasks;
        /// exceptions are thrown directly rather than stored in the task.
        /// </summary>
        public Task<SlimDirectoryInfo> GetDirectoryInfoAsync(string path)
        {
            return Task.FromResult(this.GetDirectoryInfo(path));
        }
        public Task<IList<SlimFileSystemInfo>> GetFileSystemInfosAsync(string path, MaskingContext mask)
        {
            return Task.FromResult(this.GetFileSystemInfos(path, mask));
        }
        public Task<SlimFileInfo> GetFileInfoAsync(string path)
        {
            return Task.FromResult(this.GetFileInfo(path));
        }
        public Task<bool> FileExistsAsync(string path)
        {
            return Task.FromResult(this.FileExists(path));
        }
        public Task<bool> DirectoryExistsAsync(string path)
        {
            return Task.FromResult(this.DirectoryExists(path));
        }
        public Task CreateDirectoryAsync(string path)
        {
            this.CreateDirectory(path);
            return Task.FromResult((object)null);
        }
        public Task DeleteFilesAsync(string[] fileNames)
        {
            this.DeleteFiles(fileNames);
            return Task.FromResult((object)null);
        }
        public Task ClearDirectoryAsync(string path)
        {
            this.ClearDirectory(path);
            return Task.FromResult((object)null);
        }
        public Task DeleteDirectoriesAsync(string[] directoryNames)
        {
            this.DeleteDirectories(directoryNames);
            return Task.FromResult((object)null);
        }
        public Task<Stream> OpenFileAsync(string path, FileMode fileMode, FileAccess fileAccess)
        {
            return Task.FromResult(this.OpenFile(path, fileMode, fileAccess));
        }
        public Task SetAttributesAsync(string path, FileAttributes fileAttributes)
        {
            this.SetAttributes(path, fileAttributes);
            return Task.FromResult((object)null);
        }
        public Task SetLastWriteTimeAsync(string path, DateTime lastModified)
        {
            this.SetLastWriteTime(path, lastModified);
            return Task.FromResult((object)null);
        }
        public Task<FileAttributes> GetAttributesAsync(string path)
        {
            return Task.FromResult(this.GetAttributes(path));
        }
        public Task FileCopyBatchAsync(string sourceDirName, string[] sourceFileNames, string destDirName, string[] destFileNames, bool overwrite, bool createDirectory)
        {
            this.FileCopyBatch(sourceDirName, sourceFileNames, destDirName, destFileNames, overwrite, createDirectory);
            return Task.FromResult((object)null);
        }
        public Task MoveDirectoryAsync(string sourceDirName, string destDirName)
        {
            this.MoveDirectory(sourceDirName, destDirName);
            return Task.FromResult((object)null);
        }
        public Task MoveFileAsync(string sourceFileName, string targetFileName, bool overwrite)
        {
            this.MoveFile(sourceFileName, targetFileName, overwrite);
            return Task.FromResult((object)null);
        }
        public Task<string> GetBaseWorkingDirectoryAsync()
        {
            return Task.FromResult(this.GetBaseWorkingDirectory());
        }
        public Task CreateZipFileAsync(string sourcePath, string targetFileName)
        {
            this.CreateZipFile(sourcePath, targetFileName);
            return Task.FromResult((object)null);
        }
        public Task ExtractZipFileAsync(string sourceFileName, string targetPath, bool overwrite)
        {
            this.ExtractZipFile(sourceFileName, targetPath, overwrite);
            return Task.FromResult((object)null);
        }
        public Task CopyFileAsync(string sourcePath, string targetPath, bool overwrite)
        {
            this.CopyFile(sourcePath, targetPath, overwrite);
            return Task.FromResult((object)null);
        }
    }
}
