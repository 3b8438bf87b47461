using System.Collections.Generic;
using System.Linq;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.VariableTemplates;
using Privobex.Otter.Jobs;
using Privobex.Otter.Rafts;
using Privobex.Tests.Otter;
using Xunit;
using static Privobex.Tests.OtterRafts.DatabaseRaftTests;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterRafts
{
    [Collection(OtterDatabaseCollection.Name)]
    public class JobTemplateTests
    {
        [Fact]
        public void JobTemplate_StoredAsRaftItem_IsLoadedBackWhole()
        {
            var name = Unique("nightly");
            var template = new JobTemplate
            {
                Description = "Nightly deploy",
                TemplateUsage = JobTemplateUsage.ManualTrigger | JobTemplateUsage.OverrideVariables,
                JobConfiguration = new JobConfiguration
                {
                    ScriptId = RaftItemId.Parse(RaftItemType.OtterScript, "deploy"),
                    ServerTargeting = JobServerTargeting.Specific,
                    ServerNames = { "no-such-server", "$Target" },
                    CronSchedule = "0 0 2 ? * * *",
                    Variables = { ["Mode"] = "full" }
                },
                JobVariables = new List<TemplateVariable>
                {
                    new TemplateVariable { Name = "Version", Required = true },
                    new TemplateVariable { Name = "Tier", Type = VariableTemplateType.List, ListValues = new[] { "a", "b" }, ListMultiple = true }
                }
            };

            var json = template.ToJson();
            Assert.Equal(1, json.Split(new[] { "\"ListValues\"" }, System.StringSplitOptions.None).Length - 1);
            SignIn("carol");
            RaftItems.WriteItem(RaftItemType.JobTemplate, name, json);

            var loaded = JobTemplate.LoadFromRaft(name);

            Assert.True(loaded.Valid);
            Assert.Equal("carol", loaded.ModifiedByUser);
            var t = loaded.JobTemplate;
            Assert.Equal("Nightly deploy", t.Description);
            Assert.Equal(template.TemplateUsage, t.TemplateUsage);
            Assert.Equal("Default::OtterScript::deploy", t.JobConfiguration.ScriptId.ToString());
            Assert.Equal(JobServerTargeting.Specific, t.JobConfiguration.ServerTargeting);
            Assert.Equal("0 0 2 ? * * *", t.JobConfiguration.CronSchedule);
            Assert.Equal("full", t.JobConfiguration.Variables["Mode"]);
            Assert.Same(VariableTemplateType.Text, t.JobVariables[0].Type);
            Assert.Empty(t.JobVariables[0].ListValues);
            Assert.Same(VariableTemplateType.List, t.JobVariables[1].Type);
            Assert.Equal(new[] { "a", "b" }, t.JobVariables[1].ListValues);
            Assert.True(t.JobVariables[1].ListMultiple);

            var validation = t.ValidateTemplate();
            Assert.True(validation.Valid);
            Assert.Equal(new[] { "A referenced target server name no-such-server does not exist." }, validation.Warnings);
        }

        [Fact]
        public void JobTemplate_InTheOldXmlFormat_IsLoaded()
        {
            var name = Unique("old");
            SignIn("carol");
            RaftItems.WriteItem(RaftItemType.JobTemplate, name, "<Object Type=\"Privobex.Otter.Jobs.JobTemplate,OtterCoreEx\"><Description>Old</Description>"
                + "<PlanName>deploy</PlanName><ServerNames><Item>web1</Item></ServerNames><EnvironmentNames /><RoleNames />"
                + "<Variables><Item Key=\"Mode\">full</Item><Item Key=\"Version\" /></Variables></Object>");

            var t = JobTemplate.LoadFromRaft(name).JobTemplate;

            Assert.Equal("Old", t.Description);
            Assert.Equal(JobServerTargeting.Specific, t.JobConfiguration.ServerTargeting);
            Assert.Equal(new[] { "web1" }, t.JobConfiguration.ServerNames);
            Assert.Equal("Default::OtterScript::deploy", t.JobConfiguration.ScriptId.ToString());
            Assert.Equal(new[] { "Mode=full False", "Version= True" }, t.JobVariables.Select(v => $"{v.Name}={v.InitialValue} {v.Required}"));
        }

        [Fact]
        public void LoadingTemplates_ReportsMissingWrongTypeAndBrokenItems()
        {
            var missing = JobTemplate.LoadFromRaft(Unique("absent"));
            Assert.False(missing.Exists);
            Assert.EndsWith("was not found in Global release templates.", missing.Error);

            var broken = Unique("broken");
            SignIn("carol");
            RaftItems.WriteItem(RaftItemType.JobTemplate, broken, "{ \"JobConfiguration\": null }");
            Assert.Equal($"Job template \"{broken}\" is missing JobConfiguration.", JobTemplate.LoadFromRaft(broken).Error);

            RaftItems.WriteItem(RaftItemType.JobTemplate, broken, "{ not json");
            Assert.False(JobTemplate.LoadFromRaft(broken).Valid);

            var script = Unique("script");
            RaftItems.WriteItem(RaftItemType.OtterScript, script, "Log-Information hi;");
            var wrongType = JobTemplate.LoadFromRaftItem(RaftItems.GetItem(RaftItemType.OtterScript, script));
            Assert.Equal($"\"{script}\" is a OtterScript and not a job template.", wrongType.Error);

            Assert.Equal(new[] { "The script to run is not set." }, new JobTemplate().ValidateTemplate().Errors);
        }
    }
}
