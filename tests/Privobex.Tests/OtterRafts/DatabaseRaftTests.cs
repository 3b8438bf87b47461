using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Configuration;
using Inedo.Security;
using Inedo.Serialization;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.UserDirectories;
using Privobex.Otter;
using Privobex.Otter.Data;
using Privobex.Otter.Extensions.RaftRepositories;
using Privobex.Otter.Rafts;
using Privobex.Tests.Otter;
using Inedo.ExecutionEngine.Executer;
using Xunit;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterRafts
{
    /// <summary>
    /// Shares the Otter database collection, so these tests do not run in parallel with others on
    /// the same database. Raft names go through Unique so rows left by other runs cannot collide.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class DatabaseRaftTests
    {

        /// <summary>
        /// Writes record the signed-in user as ModifiedByUser, so every write below is preceded by
        /// a SignIn. The user is given as both name and display name.
        /// </summary>
        internal static void SignIn(string user) => UserContext.SetContext(new UserContext(new BasicUserInfo(user, user, null)));

        [Fact]
        public void DatabaseRaft_ItemsAreWrittenVersionedReadAndDeleted()
        {
            var raftName = Unique("raft");
            DB.Rafts_CreateOrUpdateRaft(raftName, null, null, false);
            // Raft names are resolved through a cache, which is cleared after each create so the
            // new name resolves.
            RaftId.InvalidateCache();
            var id = RaftItemId.Parse(RaftItemType.OtterScript, raftName + "::deploy");

            SignIn("alice");
            RaftItems.WriteItem(id, "Log-Information one;");
            SignIn("bob");
            RaftItems.WriteItem(id, "Log-Information two;");
            // Same item name with no raft prefix, so it goes to the default raft. The end of the
            // test shows that deleting the scoped item leaves this one alone.
            RaftItems.WriteItem(RaftItemType.OtterScript, "deploy", "in the default raft");

            var latest = RaftItems.GetItem(id);
            Assert.Equal("Log-Information two;", latest.Item.ReadAllText());
            // Versions count per item from 1: the two writes to id give "2", and the default-raft
            // write does not count toward it.
            Assert.Equal("2", latest.ItemVersion);
            Assert.Equal("bob", latest.ModifiedByUser);
            Assert.True(latest.SupportsVersioning);
            Assert.Equal(raftName + "::deploy", latest.ScopedName);

            var first = RaftItems.GetItem(id, "1");
            Assert.Equal("Log-Information one;", first.Item.ReadAllText());
            Assert.Equal("alice", first.ModifiedByUser);
            // An unknown version gives an error result instead of throwing.
            Assert.Contains("was not found", RaftItems.GetItem(id, "7").Error);

            using (var raft = Factory.CreateRaft(raftName))
            {
                Assert.IsType<DatabaseRaftRepository>(raft);
                // Versions are listed newest first.
                Assert.Equal(new[] { "2", "1" }, raft.GetRaftItemVersions(RaftItemType.OtterScript, "deploy").Select(v => v.Version));
            }

            // After Initialize, the InedoSdkConfig API reads the same database rafts.
            OtterSdkConfig.Initialize();
            Assert.Equal("Log-Information two;", InedoSdkConfig.Current.GetRaftItem(RaftItemType.OtterScript, raftName + "::deploy", null).Content);
            using (var legacy = InedoSdkConfig.Current.CreateRaftRepository(raftName, OpenRaftOptions.None))
                Assert.Equal("bob", legacy.GetRaftItemAsync(RaftItemType.OtterScript, "deploy", "2").Result.ModifiedByUser);

            // Listing returns only the latest version of each item, hence Single.
            var listed = RaftItems.GetItems(new RaftId(raftName), RaftItemType.OtterScript).Single();
            Assert.Equal("Log-Information two;", listed.Item.ReadAllText());
            Assert.Equal("2", listed.ItemVersion);

            RaftItems.DeleteItem(id);
            Assert.False(RaftItems.GetItem(id).Exists);
            Assert.Equal("in the default raft", RaftItems.GetItem(RaftItemType.OtterScript, "deploy").Item.ReadAllText());
        }

        [Fact]
        public void RaftWithConfiguration_OpensTheExtensionRaft_AndMissingRaftsGiveErrors()
        {
            var raftName = Unique("memraft");
            // When a raft has stored configuration (the persisted XML of a repository object), it
            // opens as that extension type instead of DatabaseRaftRepository.
            var config = Persistence.SerializeToPersistedObjectXml(new MemoryRaftRepository { Greeting = "hello" });
            DB.Rafts_CreateOrUpdateRaft(raftName, null, config, false);
            RaftId.InvalidateCache();

            using (var raft = Factory.CreateRaft(raftName))
            {
                var memory = Assert.IsType<MemoryRaftRepository>(raft);
                Assert.Equal(raftName, memory.RaftName);
                // The factory fills RaftName and RaftId on the extension instance.
                Assert.Equal(new RaftId(raftName).Id, memory.RaftId);
            }

            var item = RaftItems.GetItem(RaftItemType.Role, raftName + "::greeting");
            Assert.Equal("hello", item.Item.ReadAllText());
            Assert.False(item.SupportsVersioning);

            // A missing raft gives an error result on read but throws InvalidOperationException on
            // write. More than one "::" separator is a FormatException.
            var missing = RaftItems.GetItem(RaftItemType.Role, Unique("noraft") + "::x");
            Assert.False(missing.Exists);
            Assert.Contains("was not found", missing.Error);
            Assert.Throws<InvalidOperationException>(() => RaftItems.WriteItem(RaftItemType.Role, Unique("noraft") + "::x", "y"));
            Assert.Throws<FormatException>(() => RaftItems.WriteItem(RaftItemType.Role, "a::b::c", "y"));
        }

        [Fact]
        public async Task PipelineRaft_UsesTheRaftMappedToTheEnvironment()
        {
            var prodRaft = Unique("prodraft");
            DB.Rafts_CreateOrUpdateRaft(prodRaft, null, null, false);
            RaftId.InvalidateCache();
            SignIn("erin");
            RaftItems.WriteItem(RaftItemType.OtterScript, prodRaft + "::deploy", "prod plan");

            // One Environment=Raft mapping per line. Both "\r\n" and "\n" separate lines, blank
            // lines are skipped and spaces around "=" are allowed. The "QA=a=b" line still passes
            // TestConfigurationAsync below.
            using var pipeline = new PipelineRaftRepository { RaftName = "pipe", EnvironmentRafts = $"Prod = {prodRaft}\r\nTest=Default\n\nQA=a=b" };
            // Until SetEnvironment picks a raft, item calls throw.
            await Assert.ThrowsAsync<InvalidOperationException>(() => pipeline.GetRaftItemsAsync(RaftItemType.OtterScript));
            // Environment names match case-insensitively, so "PROD" finds "Prod".
            pipeline.SetEnvironment("PROD");

            Assert.Equal(prodRaft, pipeline.CurrentRaft);
            Assert.True(pipeline.SupportsVersioning);
            Assert.Equal("erin", (await pipeline.GetRaftItemAsync(RaftItemType.OtterScript, "deploy", null)).ModifiedByUser);
            using (var reader = new StreamReader(await pipeline.OpenRaftItemAsync(RaftItemType.OtterScript, "deploy", FileMode.Open, FileAccess.Read, null)))
                Assert.Equal("prod plan", reader.ReadToEnd());
            using (var writer = new StreamWriter(await pipeline.OpenRaftItemAsync(RaftItemType.OtterScript, "deploy", FileMode.Create, FileAccess.Write, null)))
                writer.Write("prod plan 2");
            // Writes through the pipeline are stored under the user given to CommitAsync and add a
            // version to the mapped raft.
            await pipeline.CommitAsync(new BasicUserInfo("frank", "frank", null));
            Assert.Equal(new[] { "2", "1" }, (await pipeline.GetRaftItemVersionsAsync(RaftItemType.OtterScript, "deploy")).Select(v => v.Version));
            Assert.Equal("prod plan 2", RaftItems.GetItem(RaftItemType.OtterScript, prodRaft + "::deploy").Item.ReadAllText());

            Assert.Equal("Environment \"Dev\" not defined in pipeline raft \"pipe\".", Assert.Throws<ExecutionFailureException>(() => pipeline.SetEnvironment("Dev")).Message);
            // A mapping to a raft that does not exist fails when the environment is selected, not
            // when it is parsed.
            Assert.Throws<ExecutionFailureException>(() => new PipelineRaftRepository { EnvironmentRafts = "QA=" + Unique("noraft") }.SetEnvironment("qa"));
            // Each bad line gives its own error, in line order. A raft name of only spaces counts
            // as missing.
            var test = await new PipelineRaftRepository { EnvironmentRafts = "Prod\n=x\nQA= " }.TestConfigurationAsync();
            Assert.Equal(new[] { "Expected = after \"Prod\".", "Missing environment name in \"=x\".", "Missing raft name after = in \"QA= \"." }, test.Errors);
            Assert.True((await pipeline.TestConfigurationAsync()).IsSuccess);
        }

        [Fact]
        public void RaftItemIds_OfSameNamedItemsInDifferentRafts_DifferAndParseBothForms()
        {
            var a = RaftItemId.Parse(RaftItemType.Script, "A::check.ps1");
            var b = RaftItemId.Parse(RaftItemType.Script, "B::check.ps1");

            Assert.NotEqual(a, b);
            // Full form is Raft::Type::Name. Raft and item names compare case-insensitively.
            Assert.Equal(a, RaftItemId.Parse("a::Script::CHECK.ps1"));
            // The four-part form with an extra segment parses equal to a, so the set holds only
            // two ids.
            Assert.Equal(2, new HashSet<RaftItemId> { a, b, RaftItemId.Parse("A::Repo::Script::check.ps1") }.Count);
            Assert.Equal("check.ps1", RaftItemId.Parse(RaftItemType.Script, "check.ps1").ToScopedString());
            // TryParse returns null for an unknown type or an empty raft name instead of throwing.
            Assert.Null(RaftItemId.TryParse("A::Nonsense::x"));
            Assert.Null(RaftItemId.TryParse(RaftItemType.Script, "::x"));
        }
    }

    /// <summary>An extension raft kept in memory; its one item is the persisted greeting.</summary>
    public sealed class MemoryRaftRepository : RaftRepository2
    {
        /// <summary>
        /// Persistent, so Greeting is part of the configuration XML stored with the raft.
        /// </summary>
        [Persistent]
        public string Greeting { get; set; }

        public override Task<IEnumerable<RaftItem2>> GetRaftItemsAsync() => Task.FromResult<IEnumerable<RaftItem2>>(new[] { new TextItem(this.Greeting) });
        /// <summary>
        /// Any name other than "greeting" returns null, which callers see as a missing item.
        /// </summary>
        public override Task<RaftItem2> GetRaftItemAsync(RaftItemType type, string name, string version) => Task.FromResult<RaftItem2>(name == "greeting" ? new TextItem(this.Greeting) : null);
        /// <summary>
        /// Read-only: writes and deletes throw NotSupportedException.
        /// </summary>
        public override Task WriteRaftItemAsync(RaftItemType type, string name, string content) => throw new NotSupportedException();
        public override Task DeleteRaftItemAsync(RaftItemType type, string name) => throw new NotSupportedException();

        private sealed class TextItem : RaftItem2
        {
            private readonly string text;
            public TextItem(string text) : base(RaftItemType.Role, "greeting") => this.text = text;
            public override Stream OpenRead() => new MemoryStream(PrivobexLib.UTF8Encoding.GetBytes(this.text));
        }
    }
}
