/*
 * Static entry point for the web layer over UserContext.Current, for task permission checks and
 * validation on the current request's user. Each check wraps a task and an optional environment id
 * in a ScopedTask and hands it to the current context. With no current context, checks return
 * false and validations return without checking anything. SetUser puts a user into the current
 * HttpContext items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Privobex.Data;
using Privobex.Extensibility.UserDirectories;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;
using Inedo.Security;

namespace Privobex.Otter.Web.Security
{
    public static class WebUserContext
    {
        /// <summary>
        /// Gets the directory the current user authenticated through.
        /// </summary>
        public static UserDirectory CurrentUserDirectory => UserContext.Current?.CurrentUserDirectory;
        public static bool IsAvailable => UserContext.Current?.IsAvailable ?? false;
        public static IUserDirectoryUser UserInfo => UserContext.Current?.UserInfo;
        /// <summary>
        /// With no current context the compared value is null.
        /// </summary>
        public static bool IsAnonymous => object.Equals(UserContext.Current?.UserInfo, UserDirectory.AnonymousUser);
        public static void InvalidateCache()
        {
            UserContext.InvalidateCache();
        }

        public static bool CanPerformTask(OtterSecuredTask task, int? environmentId = null)
        {
            var context = UserContext.Current;

            if (context == null)
                return false;
            else
                return context.CanPerformTask(new ScopedTask(task, environmentId));
        }
        /// <summary>
        /// Projects each environment to its id and uses the id-based overload, so an empty list
        /// gets the global check.
        /// </summary>
        public static bool CanPerformTaskInAnyEnvironments(OtterSecuredTask task, IEnumerable<Environments_Extended> environments)
        {
            return CanPerformTaskInAnyEnvironments(task, environments.Select(e => e.Environment_Id));
        }
        public static bool CanPerformTaskInAnyEnvironments(OtterSecuredTask task, IEnumerable<int> environmentIds)
        {
            // An empty list means a single global check rather than a refusal.
            if (!environmentIds.Any())
            {
                var context = UserContext.Current;
                if (context == null)
                    return false;
                else
                    return context.CanPerformTask(new ScopedTask(task, null));
            }

            // Any stops at the first environment that allows the task. The context is read again
            // for each element.
            return environmentIds.Any(e =>
            {
                var context = UserContext.Current;
                if (context == null)
                    return false;
                else
                    return context.CanPerformTask(new ScopedTask(task, e));
            });
        }
        
        public static bool HasPrivileges()
        {
            return UserContext.Current?.CanPerformAnyTask() ?? false;
        }
        
        /// <summary>
        /// Because the error flag is true, any call fails to compile, and the body throws if it is
        /// reached anyway.
        /// </summary>
        [Obsolete("Express check has moved to TaskChecker, use SetUser() instead", true)]
        public static void SetExpressUser(IUserDirectoryUser user)
        {
            throw new NotImplementedException("This method has been deprecated");
        }
        /// <summary>
        /// Sets the current user -- this only exists because of certain weird instances where the web layer
        /// authenticated differently than the core layer wants to... eventually this will not be needed.
        /// </summary>
        public static void SetUser(IUserDirectoryUser user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));
            if (HttpContext.Current == null)
                throw new InvalidOperationException("Setting the WebUserContext user requires an HttpContext.");

            // Stored in the per-request item collection, so the user lasts only for the current
            // request.
            HttpContext.Current.Items["OtterUserInfo"] = (user ?? throw new ArgumentNullException(nameof(user)));
        }
        public static void ValidatePrivileges(OtterSecuredTask task, int? environmentId = null)
        {
            var context = UserContext.Current;
            // With no current context nothing is validated and the call returns quietly.
            if (context == null)
                return;
            else
                context.ValidatePrivileges(new ScopedTask(task, environmentId));
        }
        public static void ValidatePrivileges(OtterSecuredTask task, IEnumerable<int> environmentIds)
        {
            // An empty sequence gets one global validation and the loop below then runs zero
            // times. The sequence is enumerated twice, so a lazy one is evaluated again.
            if (!environmentIds.Any())
                ValidatePrivileges(task, (int?)null);

            // Each environment is validated in turn, in the sequence's order.
            foreach (var id in environmentIds)
            {
                ValidatePrivileges(task, id);
            }
        }
        public static void ValidatePrivileges(OtterSecuredTask task, IEnumerable<Environments_Extended> environments)
        {
            ValidatePrivileges(task, environments.Select(e => e.Environment_Id));
        }
    }
}
