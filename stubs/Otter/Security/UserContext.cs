// Replaces the outside SDK's Inedo.Security.UserContext: the signed-in user of the current request and what they may do.
using System.Security;
using Privobex.Extensibility.UserDirectories;

namespace Inedo.Security
{
    /// <summary>
    /// The current user, their directory and privilege checks, as the product's SDK configuration
    /// reports them. The task checker is built once and kept until <see cref="InvalidateCache"/>.
    /// </summary>
    public sealed class UserContext
    {
        private static readonly object checkerLock = new object();
        private static ITaskChecker taskChecker;
        private readonly InedoSdkConfig config;

        private UserContext(InedoSdkConfig config) => this.config = config;

        /// <summary>Null until the product has registered its SDK configuration.</summary>
        public static UserContext Current
        {
            get
            {
                var config = InedoSdkConfig.Instance;
                return config == null ? null : new UserContext(config);
            }
        }

        public UserDirectory CurrentUserDirectory => this.config.GetCurrentUserDirectory();
        /// <summary>The signed-in user, or null when the request carries none.</summary>
        public IUserDirectoryUser UserInfo => this.config.GetCurrentUser();
        public bool IsAvailable => this.UserInfo != null;

        public bool CanPerformTask(in ScopedTask task)
        {
            var user = this.UserInfo;
            return user != null && this.GetTaskChecker().FindPrivilege(user, task) > 0;
        }
        public bool CanPerformAnyTask()
        {
            var user = this.UserInfo;
            return user != null && this.GetTaskChecker().CanPerformAnyTask(user);
        }
        /// <summary>Throws when the current user may not perform the task.</summary>
        public void ValidatePrivileges(in ScopedTask task)
        {
            if (!this.CanPerformTask(task))
                throw new SecurityException($"User {this.UserInfo?.Name ?? "(none)"} may not perform task {task}.");
        }

        /// <summary>Drops the cached privileges, so the next check reads them again.</summary>
        public static void InvalidateCache()
        {
            lock (checkerLock)
                taskChecker = null;
        }

        private ITaskChecker GetTaskChecker()
        {
            lock (checkerLock)
                return taskChecker ?? (taskChecker = this.config.GetCurrentTaskChecker());
        }
    }
}
