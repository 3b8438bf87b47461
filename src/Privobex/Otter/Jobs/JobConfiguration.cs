/*
 * Holds a job's persisted settings: what it runs (script or template id, variables, arguments),
 * which servers, roles and environments it targets, the simulation and async flags, and when it
 * runs as a cron string. CreateFromJob deserializes it from a job's stored XML. If that XML still
 * carries legacy properties, the missing-property handler turns an old schedule object into a cron
 * string and decodes hex-encoded legacy variables. The nested schedule type models a daily start
 * time, an optional repeat interval and duration window, and a weekday mask. From these it
 * computes upcoming UTC run times, decides whether a run is due, describes itself and emits a cron
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Privobex.Data;
using Inedo.Serialization;
using Newtonsoft.Json;
using Privobex.Otter.Rafts;
using Inedo.Documentation;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Jobs
{
    public sealed class JobConfiguration : IMissingPersistentPropertyHandler
    {
        /// <summary>
        /// Both the persistence format and JSON use RaftItemIdSerializer, so the id is written the
        /// same way in either form.
        /// </summary>
        [Persistent(CustomSerializer = typeof(RaftItemIdSerializer))]
        [JsonConverter(typeof(RaftItemIdSerializer))]
        public RaftItemId ScriptId { get; set; }
        [PersistFrom("Inedo.Otter.Schedules.Schedule,OtterCoreEx")]
        private sealed class Schedule : IMissingPersistentPropertyHandler
        {
            /// <summary>
            /// Builds a seven-field cron string in which day of month is always "?" and month and
            /// year are always "*"; with no interval, 08:30:00 on every day gives "0 30 8 ? * * *".
            /// </summary>
            public string ToCronExpression()
            {
                // https://en.wikipedia.org/wiki/Cron#CRON_expression
                // seconds (0-59), minutes (0-59), hours (0-23), day of month (1-31), month (1-12 or JAN-DEC), day of week (0-7 or SUN-SAT), year (optional)
                string dom = "?";
                string month = "*";
                string dow = "*";
                string year = "*";
                // An empty mask and the full mask both leave day of week as "*". A partial mask
                // lists its days Sunday first, so Monday|Friday gives "MON,FRI".
                if (DaysOfWeek != ScheduleDay.None && DaysOfWeek != ScheduleDay.All)
                {
                    var days = new List<string>();
                    if (DaysOfWeek.HasFlag(ScheduleDay.Sunday)) days.Add("SUN");
                    if (DaysOfWeek.HasFlag(ScheduleDay.Monday)) days.Add("MON");
                    if (DaysOfWeek.HasFlag(ScheduleDay.Tuesday)) days.Add("TUE");
                    if (DaysOfWeek.HasFlag(ScheduleDay.Wednesday)) days.Add("WED");
                    if (DaysOfWeek.HasFlag(ScheduleDay.Thursday)) days.Add("THU");
                    if (DaysOfWeek.HasFlag(ScheduleDay.Friday)) days.Add("FRI");
                    if (DaysOfWeek.HasFlag(ScheduleDay.Saturday)) days.Add("SAT");
                    dow = string.Join(",", days);
                }

                string seconds;
                string minutes;
                string hours;
                // HasInterval needs an interval of at least one minute, so a null or shorter
                // interval falls through to the fixed-time form.
                if (HasInterval)
                {
                    // Start/step form for the fields the interval steps: 08:30:00 with a 15-minute
                    // interval gives "0 30/15 8/1", i.e. every 15 minutes from 8:30 on.
                    seconds = Step(TimeOfDay.Seconds, Interval.Value.Seconds, false);
                    minutes = Step(TimeOfDay.Minutes, Interval.Value.Minutes, Interval.Value.Seconds > 0);
                    hours = Step(TimeOfDay.Hours, Interval.Value.Hours, Interval.Value.Seconds > 0 || Interval.Value.Minutes > 0);
                }
                else
                {
                    seconds = TimeOfDay.Seconds.ToString();
                    minutes = TimeOfDay.Minutes.ToString();
                    hours = TimeOfDay.Hours.ToString();
                }

                return seconds + " " + minutes + " " + hours + " " + dom + " " + month + " " + dow + " " + year;

                // A field with no step of its own repeats every unit once a smaller field steps.
                static string Step(int start, int step, bool smallerSteps) => step > 0 ? $"{start}/{step}" : smallerSteps ? $"{start}/1" : start.ToString();
            }

            [Persistent]
            public TimeSpan TimeOfDay { get; set; }
            [Persistent]
            public TimeSpan? Duration { get; set; }
            [Persistent]
            public TimeSpan? Interval { get; set; }
            [Persistent]
            public ScheduleDay DaysOfWeek { get; set; }

            /// <summary>
            /// A legacy StartTimeUtc value replaces TimeOfDay only when it parses as a TimeSpan; a
            /// blank or unparseable value leaves TimeOfDay unchanged.
            /// </summary>
            void IMissingPersistentPropertyHandler.OnDeserializedMissingProperties(IReadOnlyDictionary<string, string> missingProperties)
            {
                var startTimeUtcStr = missingProperties.GetValueOrDefault("StartTimeUtc");
                if (!string.IsNullOrWhiteSpace(startTimeUtcStr))
                {
                    if (TimeSpan.TryParse(startTimeUtcStr, out var startTimeUtcTs))
                    {
                        // No support for date conversion and we need the TimeOfDay to be Utc
                        TimeOfDay = startTimeUtcTs;
                    }
                }
            }

            /// <summary>
            /// An empty mask counts as every day, so the daily scan always finds matching days.
            /// </summary>
            private ScheduleDay SafeDayOfWeekMask => DaysOfWeek == ScheduleDay.None ? ScheduleDay.All : DaysOfWeek;
            private bool HasInterval => this.Interval >= new TimeSpan(0, 1, 0); // minutes

            public IEnumerable<DateTime> GetNextTimes(DateTimeOffset startingFrom)
            {
                // Bounds the otherwise endless sequence of run times at 1000.
                return this.GetNextTimes(startingFrom, 1000);
            }
            public IEnumerable<DateTime> GetNextTimes(DateTimeOffset startingFrom, int count)
            {
                // A zero or negative count returns an empty sequence before any times are
                // generated.
                if (count <= 0)
                    return Enumerable.Empty<DateTime>();

                // jump back a day to catch first instance
                IEnumerable<DateTime> dailyStartTimes = GetOnceDailyTimes(startingFrom.LocalDateTime.AddDays(-1));
                // An interval under one minute counts as no interval. Duration defaults to a full
                // day and is raised to at least one minute.
                var interval = this.Interval ?? TimeSpan.Zero;
                if (interval < new TimeSpan(0, 1, 0))
                    interval = TimeSpan.Zero;
                var duration = this.Duration ?? new TimeSpan(24, 0, 0);
                if (duration <= new TimeSpan(0, 1, 0))
                    duration = new TimeSpan(0, 1, 0);

                if (interval != TimeSpan.Zero)
                {
                    // Each daily start expands into repeats inside the duration window; a start of
                    // 08:00 with a 2h interval and a 5h duration gives 08:00, 10:00 and 12:00.
                    dailyStartTimes = dailyStartTimes.SelectMany(d => this.GetDailyIntervals(d, interval, duration));
                }

                // Keeps only times strictly after startingFrom; the source never ends, so Take is
                // what stops the enumeration.
                return dailyStartTimes.Where(t => t > startingFrom.UtcDateTime).Take(count);
            }
            public DateTime GetNextRunTime()
            {
                // Takes the earliest run time after the current UTC moment.
                return this.GetNextTimes(DateTimeOffset.UtcNow).First();
            }
            public bool ShouldRun(DateTimeOffset? lastRun)
            {
                var now = DateTime.UtcNow;
                // Scanning starts at local midnight at the start of yesterday, expressed in UTC. A
                // job that has never run counts as last executed a week before that, so it is
                // treated as long overdue.
                DateTime lastAttempt = now.ToLocalTime().Date.AddDays(-1).ToUniversalTime();
                DateTimeOffset lastExec = lastRun ?? lastAttempt.AddDays(-7);

                if (!this.HasInterval)
                {
                    // scan forwards since lastAttempt, and run if a run time passed recently and the last execution is at least a day old
                    foreach (var runTime in this.GetNextTimes(new DateTimeOffset(lastAttempt, TimeSpan.Zero)))
                    {
                        // Run times come in ascending order, so the first one still in the future
                        // ends the scan.
                        if (runTime > now) return false;
                        // up to an hour late is acceptable, due to system lag or delays
                        if (((now - runTime) < new TimeSpan(1, 0, 0)) && ((now - lastExec) >= new TimeSpan(24, 0, 0)))
                            return true;
                    }
                }
                else
                {
                    // scan forwards since lastAttempt, and run if the last execution is at least one interval old
                    foreach (var runTime in this.GetNextTimes(new DateTimeOffset(lastAttempt, TimeSpan.Zero)))
                    {
                        if (runTime > now) return false;
                        // Interval is non-null here because HasInterval holds. Any past run time
                        // triggers a run once the last execution is at least one interval old;
                        // with a 15m interval and a last run 20 minutes ago this returns true.
                        if ((now - lastExec) >= this.Interval.Value)
                            return true;
                    }
                }

                // Reached when the scan finds no run time that qualifies.
                return false;
            }
            public RichDescription GetDescription()
            {
                var description = new RichDescription();

                // Today's date is added only so the time of day can be formatted as a short time
                // string.
                var displayTOD = DateTime.Today + TimeOfDay;
                description.AppendContent(new Hilite(displayTOD.ToShortTimeString()));

                var displayDays = EnumerateScheduleDays(DaysOfWeek).ToList();
                if (displayDays.Count == 0)
                {
                    description.AppendContent(" every day ");
                }
                else
                {
                    description.AppendContent(" on ", new ListHilite(displayDays), " ");
                }

                if (this.Duration != null)
                {
                    var displayEndTime = displayTOD + this.Duration.Value;
                    description.AppendContent("until ");
                    description.AppendContent(new Hilite(displayEndTime.ToShortTimeString()));

                    // A 22:00 start with a 4h duration ends at 02:00, which is earlier in the day,
                    // so the text adds "the following day".
                    if (displayEndTime.TimeOfDay < displayTOD.TimeOfDay)
                        description.AppendContent(" the following day ");
                }

                if (this.Interval != null)
                {
                    description.AppendContent(" every ", new Hilite(FormatInterval(this.Interval.Value)));
                }

                return description;
            }

            /// <summary>
            /// Hours are whole total hours, so days fold into them (26h stays "26h"), and seconds
            /// are dropped. 90 minutes gives "1h 30m", 2 hours gives "2h", and anything under a
            /// minute gives an empty string.
            /// </summary>
            public static string FormatInterval(TimeSpan t)
            {
                int hours = (int)t.TotalHours;
                int minutes = t.Minutes;

                if (hours <= 0 && minutes <= 0)
                    return string.Empty;

                string displayHours = hours.ToString() + "h";
                string displayMinutes = minutes.ToString() + "m";

                if (hours == 0)
                    return displayMinutes;
                if (minutes == 0)
                    return displayHours;

                return displayHours + " " + displayMinutes;
            }
            public static Schedule TryGetSchedule(string scheduleConfiguration)
            {
                // A null or empty configuration returns null rather than being deserialized.
                if (string.IsNullOrEmpty(scheduleConfiguration))
                    return null;

                return Persistence.DeserializeFromPersistedObjectXml<Schedule>(scheduleConfiguration, true);
            }

            /// <summary>
            /// Yields one UTC start time for each matching local day, walking forward a day at a
            /// time without end; callers must bound it.
            /// </summary>
            private IEnumerable<DateTime> GetOnceDailyTimes(DateTime localStartingDate)
            {
                DateTime current = localStartingDate.Date;
                while (true)
                {
                    // day mask is at least once per day
                    if ((SafeDayOfWeekMask & (ScheduleDay)(1 << (int)current.DayOfWeek)) != 0)
                    {
                        var candidateStartTime = current.Date + TimeOfDay;
                        // target day could have invalid start time in DST, skip in that case
                        if (!TimeZoneInfo.Local.IsInvalidTime(candidateStartTime))
                        {
                            // The local start time is converted to UTC, so all later comparisons
                            // are made in UTC.
                            yield return candidateStartTime.ToUniversalTime();
                        }
                    }
                    current = current.Date.AddDays(1);
                }
            }
            private IEnumerable<DateTime> GetDailyIntervals(DateTime startTime, TimeSpan interval, TimeSpan duration)
            {
                return GetIntervals(interval, duration).Select(d => startTime + d);
            }
            /// <summary>
            /// Yields offsets 0, interval, 2×interval and so on while they stay strictly below
            /// duration; an offset equal to duration is excluded.
            /// </summary>
            private IEnumerable<TimeSpan> GetIntervals(TimeSpan interval, TimeSpan duration)
            {
                if (interval < new TimeSpan(0, 1, 0))
                    yield break;

                TimeSpan current = TimeSpan.Zero;
                while (current < duration)
                {
                    yield return current;
                    current += interval;
                }
            }
            /// <summary>
            /// Yields the enum name of each set bit from Sunday to Saturday. None yields nothing,
            /// which GetDescription shows as "every day".
            /// </summary>
            private static IEnumerable<string> EnumerateScheduleDays(ScheduleDay? days)
            {
                if (days == null)
                    yield break;

                var d = days.Value;
                for (int i = 0; i < 7; i++)
                {
                    var mask = d & (ScheduleDay)(1 << i);
                    if (mask != ScheduleDay.None)
                        yield return mask.ToString();
                }
            }
        }

        /// <summary>
        /// Bit positions follow DayOfWeek numbering, from Sunday = 1 up to Saturday = 64, so 1
        /// &lt;&lt; (int)DayOfWeek tests a day directly; All is 127.
        /// </summary>
        [Flags]
        private enum ScheduleDay
        {
            None = 0,
            Sunday = 1 << (int)DayOfWeek.Sunday,
            Monday = 1 << (int)DayOfWeek.Monday,
            Tuesday = 1 << (int)DayOfWeek.Tuesday,
            Wednesday = 1 << (int)DayOfWeek.Wednesday,
            Thursday = 1 << (int)DayOfWeek.Thursday,
            Friday = 1 << (int)DayOfWeek.Friday,
            Saturday = 1 << (int)DayOfWeek.Saturday,
            All = Friday | Monday | Saturday | Sunday | Thursday | Tuesday | Wednesday
        }

        [Persistent]
        public JobType JobType { get; set; }

        [Persistent]
        public JobServerTargeting ServerTargeting { get; set; }
        /// <summary>
        /// The target lists and Variables start empty rather than null.
        /// </summary>
        [Persistent]
        public IList<string> ServerNames { get; set; } = new List<string>();
        [Persistent]
        public IList<string> ServerRoleNames { get; set; } = new List<string>();
        [Persistent]
        public IList<string> EnvironmentNames { get; set; } = new List<string>();

        [Persistent(CustomSerializer = typeof(RaftItemIdSerializer))]
        [JsonConverter(typeof(RaftItemIdSerializer))]
        public RaftItemId TemplateId { get; set; }
        [Persistent(CustomSerializer = typeof(VariablesSerializer))]
        public Dictionary<string, string> Variables { get; set; } = new Dictionary<string, string>();
        [Persistent]
        public bool Simulation { get; set; }
        [Persistent]
        public bool Async { get; set; }

        /// <summary>
        /// Besides direct assignment, this is filled from a LegacySchedule property during
        /// deserialization.
        /// </summary>
        [Persistent]
        public string CronSchedule { get; set; }
        [Persistent]
        public string Arguments { get; set; }

        void IMissingPersistentPropertyHandler.OnDeserializedMissingProperties(IReadOnlyDictionary<string, string> missingProperties)
        {
            // Only the first child element of the legacy XML is read. It is deserialized as a
            // schedule, and only its cron form is kept.
            if (missingProperties.TryGetValue("LegacySchedule", out var legacySchedule))
            {
                var legacyElem = XElement.Parse(legacySchedule).Elements().FirstOrDefault();
                var schedule = (Schedule)Persistence.DeserializeFromPersistedObjectXml(legacyElem.ToString());
                this.CronSchedule = schedule.ToCronExpression();
            }
            if (missingProperties.TryGetValue("LegacyVariables", out var legacyVariables))
            {
                // Each element supplies a Name attribute and a hex Value attribute. Variables.Add
                // throws if two elements share a name or a name is already present.
                foreach (var var in XElement.Parse(legacyVariables).Elements())
                {
                    // Config type "Bytes" prefix is 0x0P.  Default encoding is utf8
                    var valueStr = var.Attribute("Value")?.Value;
                    // Values that are missing or shorter than four characters are skipped.
                    if (valueStr == null || valueStr.Length < 4) continue;
                    valueStr = valueStr.Substring(2); // trim 0xOP

                    // Convert the HEX-encoded byte string (without the preceding 0x0P) to a byte array
                    var bytes = new byte[valueStr.Length / 2];
                    // Each pair of hex digits becomes one byte, so six digits give three bytes.
                    for (int i = 0; i < valueStr.Length; i += 2)
                        bytes[i / 2] = Convert.ToByte(valueStr.Substring(i, 2), 16);

                    // Decode with utf8 (Used by PowerShell and CMD scripts)
                    this.Variables.Add(var.Attribute("Name").Value, PrivobexLib.UTF8Encoding.GetString(bytes));
                }
            }
        }

        public static JobConfiguration CreateFromJob(Jobs_Extended job)
        {
            // A job with no stored configuration cannot be deserialized, so it fails with a
            // message asking for the job to be saved again.
            if (job.Job_Configuration == null) throw new InvalidOperationException("Job configuration is missing; edit job and save it again.");

            return Persistence.DeserializeFromPersistedObjectXml<JobConfiguration>(job.Job_Configuration, true);
        }
    }
}
