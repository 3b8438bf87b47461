// Replaces the SDK's current-user context (Inedo.Security.UserContext); the privilege checks are in stubs/Otter/Security/UserContext.Security.cs.
using System.Threading;
using Privobex.Extensibility.UserDirectories;

namespace Inedo.Security
{
    /// <summary>
    /// The user on whose behalf the current logical call runs; null when none was set.
    /// </summary>
    public partial class UserContext
    {
        private static readonly AsyncLocal<UserContext> current = new();

        public UserContext(IUserDirectoryUser userInfo) => this.UserInfo = userInfo;

        public static UserContext Current => current.Value;

        public IUserDirectoryUser UserInfo { get; }

        public static void SetContext(UserContext context) => current.Value = context;
    }
}
