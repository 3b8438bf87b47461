/*
 * Reads a container's stored detail record and turns its state flags and timestamps into a status
 * plus short relative-time text. Create deserializes the persisted XML, and FormatState compares
 * the parsed start and finish times with the time the data was collected.
 */
using System;
using Privobex.Otter.Data.Tables;
using Inedo.Serialization;

namespace Privobex.Otter.Extensibility.Configurations
{
    public sealed class DockerContainerConfiguration
    {
        public enum SimpleState
        {
            Running,
            Paused,
            Restarting,
            Dead,
            Created,
            Exited
        }

        [Persistent]
        public string CreatedDate { get; set; }
        [Persistent]
        public string Driver { get; set; }
        [Persistent]
        public string Platform { get; set; }
        [Persistent]
        public int RestartCount { get; set; }
        [Persistent]
        public string[] ExposedPorts { get; set; }
        [Persistent]
        public string[] Environment { get; set; }
        /* state fields */
        [Persistent]
        public bool Running { get; set; }
        [Persistent]
        public bool Paused { get; set; }
        [Persistent]
        public bool Restarting { get; set; }
        [Persistent]
        public bool Dead { get; set; }
        [Persistent]
        public int ExitCode { get; set; }
        [Persistent]
        public string Error { get; set; }
        [Persistent]
        public string StartedAt { get; set; }
        [Persistent]
        public string FinishedAt { get; set; }

        /// <summary>
        /// Any failure during deserialization, including a null argument, is caught and yields
        /// null, so callers must check for null rather than handle exceptions.
        /// </summary>
        public static DockerContainerConfiguration Create(ServerContainers_Extended c)
        {
            try
            {
                return Persistence.DeserializeFromPersistedObjectXml<DockerContainerConfiguration>(c.ContainerDetails_Configuration, false);
            }
            catch { return null; }
        }

        /// <summary>
        /// Running is checked first, then Paused before Restarting, so a container flagged both
        /// paused and restarting reports as paused. Durations are measured against collectionDate,
        /// not the current clock.
        /// </summary>
        public (SimpleState state, string relativeTimeDescription) FormatState(DateTime collectionDate)
        {
            // A missing or unparsable timestamp leaves the value at default(DateTime), which
            // yields a very large span if it is used.
            DateTime.TryParse(this.StartedAt, out var startDate);
            DateTime.TryParse(this.FinishedAt, out var finishDate);

            if (this.Running)
            {
                if (this.Paused)
                    return (SimpleState.Paused, "up " + FormatTimeSpan(collectionDate.Subtract(startDate)) + " (paused)");
                else if (this.Restarting)
                    return (SimpleState.Restarting, "restarting " + FormatTimeSpan(collectionDate.Subtract(finishDate)) + " ago");
                else
                    return (SimpleState.Running, "up " + FormatTimeSpan(collectionDate.Subtract(startDate)));
            }
            else
            {
                if (this.Dead)
                    return (SimpleState.Dead, "dead");
                else if (startDate == default)
                    return (SimpleState.Created, "created");
                else
                    return (SimpleState.Exited, "exited " + FormatTimeSpan(collectionDate.Subtract(finishDate)) + " ago");
            }
        }

        /// <summary>
        /// Buckets a span into a short label. For example, 90 seconds gives "1 min", 5 hours gives
        /// "5 hrs", 36 hours gives "1 day", and 3.5 days gives "3 days".
        /// </summary>
        private static string FormatTimeSpan(TimeSpan time)
        {
            // Zero and negative spans also fall here and report as "1 sec".
            if (time <= new TimeSpan(0, 0, 1))
                return "1 sec";
            if (time < new TimeSpan(0, 1, 0))
                return $"{time.Seconds} sec";
            if (time < new TimeSpan(1, 0, 0))
                return $"{time.Minutes} min";
            if (time < new TimeSpan(2, 0, 0)) { return "1 hr"; }
            if (time < new TimeSpan(1, 0, 0, 0)) { return $"{time.Hours} hrs"; }
            // Everything from one day up to and including exactly two days is reported as a single
            // day.
            if (time <= new TimeSpan(2, 0, 0, 0)) { return "1 day"; }
            // Truncates rather than rounds the total days.
            return $"{(int)time.TotalDays} days";
        }
    }
}
