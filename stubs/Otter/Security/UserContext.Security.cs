// Replaces the SDK's current-user context (Inedo.Security.UserContext): the user's directory and privilege checks.
using System;
using System.Security;
using Privobex.Extensibility.UserDirectories;

namespace Inedo.Security
{
    /// <summary>
    /// The task checker is built once, by the first context that needs it, and is shared until
    /// <see cref="InvalidateCache"/>.
    /// </summary>
    public partial class UserContext
    {
        private static readonly object checkerLock = new object();
        private static ITaskChecker sharedTaskChecker;
        private readonly Func<ITaskChecker> createTaskChecker;

        public UserContext(IUserDirectoryUser userInfo, UserDirectory currentUserDirectory, Func<ITaskChecker> createTaskChecker)
            : this(userInfo)
        {
            this.CurrentUserDirectory = currentUserDirectory;
            this.createTaskChecker = createTaskChecker;
        }

        public UserDirectory CurrentUserDirectory { get; }
        public bool IsAvailable => this.UserInfo != null;

        public bool CanPerformTask(in ScopedTask task)
        {
            var user = this.UserInfo;
            var checker = this.GetTaskChecker();
            return user != null && checker != null && checker.FindPrivilege(user, task) > 0;
        }
        public bool CanPerformAnyTask()
        {
            var user = this.UserInfo;
            var checker = this.GetTaskChecker();
            return user != null && checker != null && checker.CanPerformAnyTask(user);
        }
        /// <summary>Throws when the user may not perform the task.</summary>
        public void ValidatePrivileges(in ScopedTask task)
        {
            if (!this.CanPerformTask(task))
                throw new SecurityException($"User {this.UserInfo?.Name ?? "(none)"} may not perform {task}.");
        }

        /// <summary>Drops the shared task checker, so the next check reads privileges again.</summary>
        public static void InvalidateCache()
        {
            lock (checkerLock)
                sharedTaskChecker = null;
        }

        private ITaskChecker GetTaskChecker()
        {
            if (this.createTaskChecker == null)
                return null;
            lock (checkerLock)
                return sharedTaskChecker ?? (sharedTaskChecker = this.createTaskChecker());
        }
    }
}
