/*
 * Carries out file system operations on an agent machine by sending each one through the agent
 * client as a remote call to the same DirectoryEx and FileEx helpers the local executer uses. Most
 * methods map onto a single remote call and return its task. Zip handling and batch copies are
 * wrapped in private static methods that build a LocalFileOperationsExecuter, so each of those
 * operations runs on the agent as one call. Opening a file skips the method channel and asks the
 * agent client for a stream directly. The separator and newline are fetched lazily and cached, and
 * CombinePath depends on the separator, so its first use blocks on a round trip.
 */
using Privobex.Agents.Commands;
using Inedo.Diagnostics;
using Privobex.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    [Undisclosed]
    public sealed class RemoteFileOperationsExecuter : IFileOperationsExecuter
    {
        /// <summary>
        /// Same object as agentClient, held through its method-executer interface; every remote
        /// call except OpenFileAsync goes through it.
        /// </summary>
        private IRemoteMethodExecuter remoteMethod;
        private PrivobexAgentClient agentClient;
        /// <summary>
        /// Null means the agent has not been asked yet; newLine likewise stays null until NewLine
        /// is first read.
        /// </summary>
        private char? directorySeparator;
        private string newLine;

        /// <summary>
        /// A null client is refused here, so later members use both fields without further checks.
        /// </summary>
        public RemoteFileOperationsExecuter(PrivobexAgentClient agentClient)
        {
            if (agentClient == null)
                throw new ArgumentNullException("agentClient");

            this.remoteMethod = agentClient;
            this.agentClient = agentClient;
        }

        /// <summary>
        /// The separator and newline are the agent's, asked for once.
        /// </summary>
        public char DirectorySeparator => (this.directorySeparator ?? (this.directorySeparator = RemoteMethodExecuter.InvokeFuncAsync<char>(this.remoteMethod, GetDirectorySeparator).WaitAndUnwrapExceptions())).Value;
        /// <summary>
        /// The first read blocks the caller until the agent answers; later reads return the cached
        /// string.
        /// </summary>
        public string NewLine => this.newLine ?? (this.newLine = RemoteMethodExecuter.InvokeFuncAsync<string>(this.remoteMethod, GetNewLine).WaitAndUnwrapExceptions());

        /// <summary>
        /// Passes the agent's separator to PathEx.Combine, so the result follows the agent's path
        /// convention rather than this process's, and the first call pays the separator round trip.
        /// </summary>
        public string CombinePath(string path1, string path2)
        {
            return PathEx.Combine(this.DirectorySeparator, path1, path2);
        }
        public Task ClearDirectoryAsync(string path)
        {
            return RemoteMethodExecuter.InvokeActionAsync<string>(this.remoteMethod, DirectoryEx.Clear, path);
        }
        public Task CopyFileAsync(string sourcePath, string targetPath, bool overwrite)
        {
            return RemoteMethodExecuter.InvokeActionAsync<string, string, bool>(this.remoteMethod, FileEx.Copy, sourcePath, targetPath, overwrite);
        }
        public Task CreateDirectoryAsync(string path)
        {
            return RemoteMethodExecuter.InvokeActionAsync<string>(this.remoteMethod, DirectoryEx.Create, path);
        }
        public Task<bool> DirectoryExistsAsync(string path)
        {
            return RemoteMethodExecuter.InvokeFuncAsync<string, bool>(this.remoteMethod, DirectoryEx.Exists, path);
        }
        public Task<bool> FileExistsAsync(string path)
        {
            return RemoteMethodExecuter.InvokeFuncAsync<string, bool>(this.remoteMethod, FileEx.Exists, path);
        }
        public Task<FileAttributes> GetAttributesAsync(string path)
        {
            return RemoteMethodExecuter.InvokeFuncAsync<string, FileAttributes>(this.remoteMethod, FileEx.GetAttributes, path);
        }
        public Task<SlimDirectoryInfo> GetDirectoryInfoAsync(string path)
        {
            return RemoteMethodExecuter.InvokeFuncAsync<string, SlimDirectoryInfo>(this.remoteMethod, DirectoryEx.GetInfo, path);
        }
        public Task<SlimFileInfo> GetFileInfoAsync(string path)
        {
            return RemoteMethodExecuter.InvokeFuncAsync<string, SlimFileInfo>(this.remoteMethod, FileEx.GetInfo, path);
        }
        public Task<IList<SlimFileSystemInfo>> GetFileSystemInfosAsync(string path, MaskingContext mask)
        {
            return RemoteMethodExecuter.InvokeFuncAsync<string, MaskingContext, IList<SlimFileSystemInfo>>(this.remoteMethod, DirectoryEx.GetFileSystemInfos, path, mask);
        }
        public Task MoveDirectoryAsync(string sourceDirName, string destDirName)
        {
            return RemoteMethodExecuter.InvokeActionAsync<string, string>(this.remoteMethod, DirectoryEx.Move, sourceDirName, destDirName);
        }
        public Task MoveFileAsync(string sourceFileName, string targetFileName, bool overwrite)
        {
            return RemoteMethodExecuter.InvokeActionAsync<string, string, bool>(this.remoteMethod, FileEx.Move, sourceFileName, targetFileName, overwrite);
        }
        public Task SetAttributesAsync(string path, FileAttributes fileAttributes)
        {
            return RemoteMethodExecuter.InvokeActionAsync<string, FileAttributes>(this.remoteMethod, FileEx.SetAttributes, path, fileAttributes);
        }
        public Task SetLastWriteTimeAsync(string path, DateTime lastModified)
        {
            return RemoteMethodExecuter.InvokeActionAsync<string, DateTime>(this.remoteMethod, FileEx.SetLastWriteTime, path, lastModified);
        }
        /// <summary>
        /// Throws as soon as it is called instead of returning a faulted task, so callers see the
        /// exception before any await.
        /// </summary>
        public Task<string> GetBaseWorkingDirectoryAsync()
        {
            throw new NotSupportedException();
        }
        public Task CreateZipFileAsync(string sourcePath, string targetFileName)
        {
            // CreateRemoteZipFile runs on the agent, so both arguments are agent paths and no
            // archive data is returned.
            return RemoteMethodExecuter.InvokeActionAsync<string, string>(this.remoteMethod, CreateRemoteZipFile, sourcePath, targetFileName);
        }
        public Task ExtractZipFileAsync(string sourceFileName, string targetPath, bool overwrite)
        {
            // Extraction runs through the local executer on the agent, so an entry resolving
            // outside targetPath fails there with InvalidDataException, and with overwrite false
            // an existing file makes FileMode.CreateNew fail.
            return RemoteMethodExecuter.InvokeActionAsync<string, string, bool>(this.remoteMethod, ExtractRemoteZipFile, sourceFileName, targetPath, overwrite);
        }
        public Task FileCopyBatchAsync(string sourceDirName, string[] sourceFileNames, string destDirName, string[] destFileNames, bool overwrite, bool createDirectory)
        {
            // The whole batch is one remote call: argument checks, directory creation and each
            // copy happen on the agent in order, and a failing copy ends the batch with earlier
            // copies left in place.
            return RemoteMethodExecuter.InvokeMethodAsync(this.remoteMethod, new Action<string, string[], string, string[], bool, bool>(RemoteFileCopyBatch), new object[] { sourceDirName, sourceFileNames, destDirName, destFileNames, overwrite, createDirectory });
        }

        public Task<Stream> OpenFileAsync(string path, FileMode fileMode, FileAccess fileAccess)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            // Read-only opens let others read the file; any access that includes writing opens it
            // unshared, unlike the local executer, which always shares for reading.
            return this.agentClient.OpenFileAsync(path, fileMode, fileAccess, fileAccess == FileAccess.Read ? FileShare.Read : FileShare.None);
        }

        public Task DeleteDirectoriesAsync(string[] directoryNames)
        {
            return DeleteFileOrDirectory(directoryNames, DirectoryEx.Delete);
        }

        public Task DeleteFilesAsync(string[] fileNames)
        {
            return DeleteFileOrDirectory(fileNames, FileEx.Delete);
        }

        /// <summary>
        /// Sends deletes in groups of ten concurrent calls and waits for each group before starting
        /// the next. For 23 names, batches is 2 covering indices 0–19 and remainder 3 covers 20–22.
        /// If a call fails, Task.WhenAll throws once that group settles and later groups are never
        /// sent; an empty array sends nothing.
        /// </summary>
        private async Task DeleteFileOrDirectory(string[] names, Action<string> action)
        {
            int batches = names.Length / 10;
            for (int b = 0; b < batches; b++)
            {
                var tasks = new Task[10];
                for (int i = 0; i < tasks.Length; i++)
                {
                    string fileName = names[b * 10 + i];
                    tasks[i] = RemoteMethodExecuter.InvokeActionAsync<string>(this.remoteMethod, action, fileName);
                }

                await Task.WhenAll(tasks);
            }

            int remainder = names.Length % 10;
            if (remainder > 0)
            {
                var tasks = new Task[remainder];
                for (int i = 0; i < tasks.Length; i++)
                {
                    string fileName = names[batches * 10 + i];
                    tasks[i] = RemoteMethodExecuter.InvokeActionAsync(this.remoteMethod, action, fileName);
                }

                await Task.WhenAll(tasks);
            }
        }

        /// <summary>
        /// These static methods are the delegates handed to the remote executer, so their bodies
        /// run on the agent and read the agent's own Path and Environment values.
        /// </summary>
        private static char GetDirectorySeparator() => Path.DirectorySeparatorChar;
        private static string GetNewLine() => Environment.NewLine;
        private static void CreateRemoteZipFile(string sourcePath, string targetFileName)
        {
            new LocalFileOperationsExecuter().CreateZipFile(sourcePath, targetFileName);
        }
        private static void ExtractRemoteZipFile(string sourceFileName, string targetPath, bool overwrite)
        {
            new LocalFileOperationsExecuter().ExtractZipFile(sourceFileName, targetPath, overwrite);
        }
        private static void RemoteFileCopyBatch(string sourceDirName, string[] sourceFileNames, string destDirName, string[] destFileNames, bool overwrite, bool createDirectory)
        {
            new LocalFileOperationsExecuter().FileCopyBatch(sourceDirName, sourceFileNames, destDirName, destFileNames, overwrite, createDirectory);
        }
    }
}
