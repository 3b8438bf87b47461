using System;
using System.Linq;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.ScriptLanguages;
using Privobex.Otter.Rafts;
using Privobex.Tests.Otter;
using Xunit;
using static Privobex.Tests.OtterRafts.DatabaseRaftTests;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterRafts
{
    /// <summary>A script language whose scripts declare one parameter per "param NAME" line.</summary>
    public sealed class LineParamTestLanguage : ScriptLanguageInfo
    {
        /// <summary>
        /// Every line starting with "param " becomes one parameter named by the rest of that line,
        /// trimmed. A script with no such line has no parameters. The language is chosen by the
        /// ".lpt" extension.
        /// </summary>
        public LineParamTestLanguage()
            : base(".lpt", "Line Params", item => new ScriptInfo(item.ReadAllText().Split('\n').Where(l => l.StartsWith("param ")).Select(l => new ScriptParameterInfo { Name = l.Substring(6).Trim() })))
        {
        }
    }

    [Collection(OtterDatabaseCollection.Name)]
    public class ScriptingTests
    {
        [Fact]
        public void ScriptInfo_IsReadByTheLanguageOfTheScriptsExtension()
        {
            // The unique prefix keeps items written by other runs on the shared database from
            // colliding with this one.
            var name = Unique("check") + ".lpt";
            SignIn("gina");
            RaftItems.WriteItem(RaftItemType.Script, name, "param Host\nparam Port\necho");

            var info = Scripting.GetScriptInfo(RaftItemId.Parse(RaftItemType.Script, name));

            Assert.Null(info.Error);
            Assert.Equal(new[] { "Host", "Port" }, info.Parameters.Select(p => p.Name));
            Assert.Equal("Line Params", Scripting.GetLanguageInfo(".lpt").LanguageName);

            Assert.Contains("does not exist", Scripting.GetScriptInfo(RaftItemId.Parse(RaftItemType.Script, Unique("gone") + ".lpt")).Error.Message);
            // The same name asked for as an OtterScript item fails with "expected Script", so the
            // item type is checked as well as the name.
            Assert.Contains("expected Script", Scripting.GetScriptInfo(RaftItemId.Parse(RaftItemType.OtterScript, name)).Error.Message);
            var unknown = Unique("run") + ".zzz";
            RaftItems.WriteItem(RaftItemType.Script, unknown, "x");
            Assert.Contains("has an unknown extension (expected one of: .lpt", Scripting.GetScriptInfo(RaftItemId.Parse(RaftItemType.Script, unknown)).Error.Message);
            // Display names put the language in parentheses. OtterScript items show "OtterScript";
            // other items show the language found from their extension.
            Assert.Equal("x (OtterScript)", RaftItemLoadResults.GetScriptDisplayName(RaftItemId.Parse(RaftItemType.OtterScript, "x")));
            Assert.Equal("Ops::x.lpt (Line Params)", RaftItemLoadResults.GetScriptDisplayName(RaftItemId.Parse(RaftItemType.Scripting, "Ops::x.lpt")));
        }
    }
}
