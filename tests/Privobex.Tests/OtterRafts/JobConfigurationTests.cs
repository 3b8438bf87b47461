using Inedo.Serialization;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Otter.Data.Tables;
using Privobex.Otter.Jobs;
using Privobex.Otter.Rafts;
using Xunit;

namespace Privobex.Tests.OtterRafts
{
    public class JobConfigurationTests
    {
        /// <summary>
        /// Old job format: a schedule object plus variables whose values are hex strings. "0x" is
        /// an empty value.
        /// </summary>
        private const string LegacyJob =
            "<Object Type=\"Privobex.Otter.Jobs.JobConfiguration, Privobex\">" +
            "<JobType>Configuration</JobType><ServerNames><Item>web1</Item></ServerNames>" +
            "<LegacySchedule><Object Type=\"Inedo.Otter.Schedules.Schedule,OtterCoreEx\">" +
            "<StartTimeUtc>08:30:00</StartTimeUtc><Interval>00:15:00</Interval><DaysOfWeek>Monday, Friday</DaysOfWeek>" +
            "</Object></LegacySchedule>" +
            "<LegacyVariables><Variable Name=\"greeting\" Value=\"0x68c3a9\" /><Variable Name=\"empty\" Value=\"0x\" /></LegacyVariables>" +
            "</Object>";

        [Fact]
        public void LegacyJob_BecomesCronScheduleAndVariables_AndRoundTrips()
        {
            var config = JobConfiguration.CreateFromJob(new Jobs_Extended { Job_Configuration = LegacyJob });

            // Start 08:30 every 15 minutes gives minute field 30/15 and hour 8/1. The days become
            // MON,FRI.
            Assert.Equal("0 30/15 8/1 ? * MON,FRI *", config.CronSchedule);
            Assert.Equal("hé", config.Variables["greeting"]);
            // An empty legacy value is dropped rather than kept as an empty variable.
            Assert.False(config.Variables.ContainsKey("empty"));
            Assert.Equal(JobType.Configuration, config.JobType);

            // TemplateId is set before reserializing so the copy shows it persists too.
            config.TemplateId = new RaftItemId(new RaftId("Ops"), RaftItemType.JobTemplate, "nightly");
            var copy = JobConfiguration.CreateFromJob(new Jobs_Extended { Job_Configuration = Persistence.SerializeToPersistedObjectXml(config) });

            Assert.Equal(config.CronSchedule, copy.CronSchedule);
            Assert.Equal(config.Variables, copy.Variables);
            Assert.Equal(new[] { "web1" }, copy.ServerNames);
            Assert.Equal("Ops::JobTemplate::nightly", copy.TemplateId.ToString());
        }

        [Fact]
        public void LegacySchedule_WithoutInterval_RunsOnceAtItsTime_AndHourIntervalsStepTheHour()
        {
            string Cron(string schedule) => JobConfiguration.CreateFromJob(new Jobs_Extended
            {
                Job_Configuration = "<Object Type=\"Privobex.Otter.Jobs.JobConfiguration, Privobex\"><LegacySchedule>" +
                    "<Object Type=\"Inedo.Otter.Schedules.Schedule,OtterCoreEx\">" + schedule + "</Object></LegacySchedule></Object>"
            }).CronSchedule;

            // With no interval the job runs once a day at its time, 22:05.
            Assert.Equal("0 5 22 ? * * *", Cron("<TimeOfDay>22:05:00</TimeOfDay>"));
            // A two-hour interval steps the hour field (6/2) with the minute fixed at 0.
            Assert.Equal("0 0 6/2 ? * SUN *", Cron("<TimeOfDay>06:00:00</TimeOfDay><Interval>02:00:00</Interval><DaysOfWeek>Sunday</DaysOfWeek>"));
        }
    }
}
