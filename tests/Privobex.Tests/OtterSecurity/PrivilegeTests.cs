using System;
using System.Security;
using Inedo.Security;
using Inedo.Serialization;
using Privobex.Extensibility.UserDirectories;
using Privobex.Otter.Data;
using Privobex.Otter.Security.UserDirectories;
using Privobex.Otter.Web.Security;
using Privobex.Tests.Otter;
using Xunit;

namespace Privobex.Tests.OtterSecurity
{
    [Collection(OtterDatabaseCollection.Name)]
    public sealed class PrivilegeTests : IDisposable
    {
        private readonly string s = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// UserContext is shared beyond this test, so it is reset to keep later tests from running
        /// as bob or ann.
        /// </summary>
        public void Dispose() => UserContext.SetContext(null);

        [Fact]
        public void PrivilegesFromTheDatabaseDecide()
        {
            int dirId = DB.UserDirectories_CreateOrUpdateDirectory("Built-In " + s, Persistence.SerializeToPersistedObjectXml(new BuiltInDirectory())).Value;
            int prod = DB.Environments_CreateOrUpdateEnvironment("Prod" + s, null, null).Value;
            int viewers = DB.Security_CreateOrUpdateRole(null, "Viewers" + s, null, "3,5").Value;
            int admins = DB.Security_CreateOrUpdateRole(null, "Admins" + s, null, "1").Value;
            // Devs gets Viewers everywhere, and bob gets Admins everywhere. The "D" entry for ann
            // in prod overrides her Devs grant there, so she can view outside prod but not in it.
            DB.Security_AddPrivilege(null, dirId, "Devs" + s, "G", viewers, null, "G");
            DB.Security_AddPrivilege(null, dirId, "ann" + s, "U", viewers, prod, "D");
            DB.Security_AddPrivilege(null, dirId, "bob" + s, "U", admins, null, "G");
            var ann = new BasicUserInfo("ann" + s, null, null, new[] { "Devs" + s });
            var bob = new BasicUserInfo("bob" + s, null, null, new[] { "Devs" + s });
            var cid = new BasicUserInfo("cid" + s, null, null);

            var checker = new TaskChecker(dirId);
            Assert.True(checker.CanPerformTask(ann, OtterSecuredTask.Infrastructure_View));
            Assert.False(checker.CanPerformTask(ann, OtterSecuredTask.Infrastructure_View, prod));
            Assert.True(checker.CanPerformTask(bob, OtterSecuredTask.Infrastructure_View, prod));
            Assert.False(checker.CanPerformTask(ann, OtterSecuredTask.Admin_ConfigureOtter));
            Assert.True(checker.CanPerformTask(bob, OtterSecuredTask.Admin_ConfigureOtter));
            // Admins grants configuration but not Infrastructure_Manage.
            Assert.False(checker.CanPerformTask(bob, OtterSecuredTask.Infrastructure_Manage));
            // With no groups and no privileges, cid can perform no task.
            Assert.False(checker.CanPerformAnyTask(cid));

            // Invalidated so privilege lookups from an earlier context aren't reused for this one.
            UserContext.InvalidateCache();
            UserContext.SetContext(new UserContext(bob, new BuiltInDirectory(), () => new TaskChecker(dirId)));
            Assert.True(WebUserContext.CanPerformTask(OtterSecuredTask.Admin_ConfigureOtter));
            Assert.True(WebUserContext.CanPerformTaskInAnyEnvironments(OtterSecuredTask.Jobs_View, new[] { prod }));
            // ValidatePrivileges returns when allowed and throws SecurityException otherwise.
            WebUserContext.ValidatePrivileges(OtterSecuredTask.Jobs_View, new[] { prod });

            UserContext.SetContext(new UserContext(ann, new BuiltInDirectory(), () => new TaskChecker(dirId)));
            Assert.False(WebUserContext.CanPerformTaskInAnyEnvironments(OtterSecuredTask.Jobs_View, new[] { prod }));
            Assert.Throws<SecurityException>(() => WebUserContext.ValidatePrivileges(OtterSecuredTask.Admin_ConfigureOtter));
            UserContext.InvalidateCache();
        }
    }
}
