/*
 * Decides whether a directory user may perform a secured task, either globally or in one
 * environment, using role, task and privilege data loaded once in the constructor. Each privilege
 * ties a user or group principal to a role and either grants or denies that role's tasks, and it
 * may be limited to one environment. BuildUserPrivileges picks and orders the privileges that
 * apply to a user, and the result is cached per user. The Find methods then return the first
 * privilege in that order whose role covers the task, as a signed privilege id: the id for a
 * grant, the negated id for a deny, 0 for no match.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Privobex.Data;
using Privobex.Extensibility.UserDirectories;
using Inedo.Licensing;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;
using Privobex.Otter.Licensing;
using Inedo.Security;

namespace Privobex.Otter.Web.Security
{
    public sealed class TaskChecker : ITaskChecker
    {
        /// <summary>
        /// Per-user cache of ordered privileges, filled on the first lookup and never cleared here,
        /// so changes to the security tables reach only a newly built TaskChecker.
        /// </summary>
        private readonly ConcurrentDictionary<IUserDirectoryUser, Privilege[]> userPrivileges = new ConcurrentDictionary<IUserDirectoryUser, Privilege[]>();
        private readonly Privilege[] allPrivileges;
        private readonly SortedList<OtterSecuredTask, TaskScopeInfo> scopingRules;
        /// <summary>
        /// Built once from the method group so that every GetOrAdd call reuses the same delegate
        /// instead of creating a new one.
        /// </summary>
        private readonly Func<IUserDirectoryUser, Privilege[]> getUserPrivileges;
        private readonly bool isExpressEdition;

        public TaskChecker()
            : this(OtterConfig.Web.UserDirectoryId)
        {
        }
        public TaskChecker(int directoryId)
        {
            // With no license information the null-conditional chain yields null, so the edition
            // counts as not Express.
            this.isExpressEdition = LicensingInformation.Current?.LicenseKey?.LicenseType == OtterLicenseType.Express;

            var security = DB.Security_GetRoles(true);
            var tasks = DB.Security_GetTasks();

            // Pairs each role with its task rows; roles with no tasks still appear, with an empty
            // task set.
            var roles = security.Roles.GroupJoin(security.RoleTasks_Extended, r => r.Role_Id, t => t.Role_Id, (r, roleTasks) => new Role(r, roleTasks)).ToDictionary(r => r.Id);

            this.allPrivileges = DB.Security_GetPrivileges(directoryId, null)
                .Select(p => new Privilege(p, roles[p.Role_Id]))
                .ToArray();

            // Records per task whether it can be limited to an environment; GetScopingRule reads
            // it for every check.
            this.scopingRules = new SortedList<OtterSecuredTask, TaskScopeInfo>(
                tasks.ToDictionary(t => (OtterSecuredTask)t.Task_Id, t => new TaskScopeInfo((bool)t.EnvironmentScopable_Indicator))
            );

            this.getUserPrivileges = this.BuildUserPrivileges;
        }

        public bool CanPerformAnyTask(IUserDirectoryUser user)
        {
            var p = this.userPrivileges.GetOrAdd(user, this.getUserPrivileges);
            if (p.Length == 0)
                return false;

            foreach (var priv in p)
            {
                if (!priv.IsDeny)
                    return true;
            }
            return false;
        }
        int ITaskChecker.FindPrivilege(IUserDirectoryUser user, in ScopedTask scopedTask)
        {
            return this.FindPrivilege(user, scopedTask);
        }
        public bool CanPerformTask(IUserDirectoryUser user, OtterSecuredTask task, int? environmentId = null)
        {
            // Only a positive result, a grant, allows the task; a deny (negative) and no match
            // (zero) both refuse it.
            return this.FindPrivilege(user, new ScopedTask(task, environmentId)) > 0;
        }
        public int FindPrivilege(IUserDirectoryUser user, in ScopedTask scopedTask)
        {
            var p = this.userPrivileges.GetOrAdd(user, this.getUserPrivileges);
            if (scopedTask.EnvironmentId != null)
                return this.FindEnvironmentTaskInternal(p, (OtterSecuredTask)scopedTask.Task, scopedTask.EnvironmentId.Value);
            else
                return this.FindGlobalTaskInternal(p, (OtterSecuredTask)scopedTask.Task);
        }
        /// <summary>
        /// Example: a user has a group grant with id 5 on a scopable task and a user-level deny
        /// with id 9 in environment 3. A global check skips the scoped deny and returns 5, while a
        /// check for environment 3 finds the deny first and returns -9.
        /// </summary>
        private int FindGlobalTaskInternal(Privilege[] privileges, OtterSecuredTask task)
        {
            var scopingRule = this.GetScopingRule(task);

            foreach (var priv in privileges)
            {
                // An environment-limited privilege is ignored for a task that can be scoped, but
                // counts as global for a task that cannot.
                if (!priv.IsEnvironmentScoped || !scopingRule.EnvironmentScopable)
                {
                    if (priv.Role.Tasks.Contains(task))
                        return Negate(priv.Id, !priv.IsDeny);
                }
            }

            return 0;
        }
        private int FindEnvironmentTaskInternal(Privilege[] privileges, OtterSecuredTask task, int environmentId)
        {
            var scopingRule = this.GetScopingRule(task);
            
            foreach (var priv in privileges)
            {
                // A scoped privilege applies only to its own environment, unless the task cannot
                // be scoped at all.
                if (!priv.IsEnvironmentScoped || !scopingRule.EnvironmentScopable || priv.EnvironmentId == environmentId)
                {
                    if (priv.Role.Tasks.Contains(task))
                        return Negate(priv.Id, !priv.IsDeny);
                }
            }

            return 0;
        }
        private Privilege[] BuildUserPrivileges(IUserDirectoryUser user)
        {
            // In Express edition, a user with at least one matching grant gets every grant in the
            // directory, whoever it names, with all denies dropped. A user with none gets an empty
            // array and is refused every task.
            if (this.isExpressEdition)
            {
                if (this.allPrivileges.Where(
                    p => ((!p.IsGroupPrincipal && string.Equals(p.PrincipalName, user.Name, StringComparison.OrdinalIgnoreCase)) 
                    || (p.IsGroupPrincipal && IsMemberOfGroup(user, p.PrincipalName)))
                    && !p.IsDeny
                ).OrderBy(p => p.IsGroupPrincipal).ThenBy(p => p.EnvironmentId == 0).ThenByDescending(p => p.IsDeny).ToArray().Length != 0)
                {
                    return this.allPrivileges.Where(p => !p.IsDeny).OrderBy(p => p.IsGroupPrincipal).ThenBy(p => p.EnvironmentId == 0).ThenByDescending(p => p.IsDeny).ToArray();
                }
                return new Privilege[0];
            }

            // The user principal's name is compared case-insensitively; group principals go
            // through IsMemberOfGroup. The sort puts user before group, environment-limited before
            // global, and deny before grant.
            return this.allPrivileges.Where(
                p => ((!p.IsGroupPrincipal && string.Equals(p.PrincipalName, user.Name, StringComparison.OrdinalIgnoreCase)) || (p.IsGroupPrincipal && IsMemberOfGroup(user, p.PrincipalName)))
            ).OrderBy(p => p.IsGroupPrincipal).ThenBy(p => p.EnvironmentId == 0).ThenByDescending(p => p.IsDeny).ToArray();
        }
        private TaskScopeInfo GetScopingRule(OtterSecuredTask task)
        {
            if (!this.scopingRules.TryGetValue(task, out var scopingRule))
            {
                Inedo.Diagnostics.Logger.Log(Inedo.Diagnostics.MessageLevel.Error, "Invalid task evaluation attempted: " + task.ToString());
                // The default value has EnvironmentScopable false, so an unknown task is checked
                // with every privilege treated as global.
                return default;
            }

            return scopingRule;
        }
        private static bool IsMemberOfGroup(IUserDirectoryUser user, string groupName)
        {
            // Everyone matches every user, the anonymous one included.
            if (string.Equals(groupName, UserDirectory.EveryoneGroup.Name, StringComparison.OrdinalIgnoreCase))
                return true;

            // Authenticated matches any user whose name is not the anonymous user's name.
            if (string.Equals(groupName, UserDirectory.AuthenticatedGroup.Name, StringComparison.OrdinalIgnoreCase))
                return !string.Equals(user.Name, UserDirectory.AnonymousUser.Name, StringComparison.OrdinalIgnoreCase);

            return user.IsMemberOfGroup(groupName);
        }
        /// <summary>
        /// Keeps the id for a grant and negates it for a deny, so the sign of a positive id carries
        /// the decision.
        /// </summary>
        private static int Negate(int id, bool grant) => grant ? id : -id;

        private sealed class Role
        {
            public Role(Roles role, IEnumerable<RoleTasks_Extended> tasks)
            {
                this.Id = role.Role_Id;
                this.Name = role.Role_Name;
                // A sorted set gives quick Contains lookups and merges duplicate task ids.
                this.Tasks = new SortedSet<OtterSecuredTask>(
                    tasks.Select(t => (OtterSecuredTask)t.Task_Id).ToList()
                );
            }

            public int Id { get; }
            public string Name { get; }
            public SortedSet<OtterSecuredTask> Tasks { get; }
        }
        private sealed class Privilege : IComparable<Privilege>
        {
            public Privilege(Privileges_Extended privilege, Role role)
            {
                this.Id = privilege.Privilege_Id;
                // A null environment id becomes 0, which IsEnvironmentScoped treats as global.
                this.EnvironmentId = privilege.Environment_Id.GetValueOrDefault();
                this.Role = role;
                this.PrincipalName = privilege.Principal_Name;
                this.IsGroupPrincipal = (privilege.PrincipalType_Code == "G");
                this.IsDeny = privilege.PrivilegeType_Code == "D";
            }
            public int Id { get; }
            public int EnvironmentId { get; }
            public Role Role { get; }
            public string PrincipalName { get; }
            public bool IsGroupPrincipal { get; }
            public bool IsDeny { get; }
            public bool IsEnvironmentScoped => this.EnvironmentId != 0;

            /// <summary>
            /// Defines the same order as the sort in BuildUserPrivileges: user before group,
            /// environment-limited before global, deny before grant.
            /// </summary>
            public int CompareTo(Privilege other)
            {
                var result = this.IsGroupPrincipal.CompareTo(other.IsGroupPrincipal);
                if (result != 0)
                    return result;

                result = (this.EnvironmentId != 0).CompareTo(other.EnvironmentId != 0);
                if (result != 0)
                    return -result;

                return -this.IsDeny.CompareTo(other.IsDeny);
            }
        }
        private readonly struct TaskScopeInfo
        {
            private readonly bool environmentScopable;
            public TaskScopeInfo(bool environmentScopable)
            {
                this.environmentScopable = environmentScopable;
            }
            public bool EnvironmentScopable => this.environmentScopable;
        }
    }
}
