// Replaces the outside SDK's privilege-check contract (Inedo.Security.ITaskChecker, ScopedTask).
using System;
using Privobex.Extensibility.UserDirectories;

namespace Inedo.Security
{
    /// <summary>
    /// Decides what a user may do.
    /// </summary>
    public interface ITaskChecker
    {
        /// <summary>True when any privilege the user holds grants something.</summary>
        bool CanPerformAnyTask(IUserDirectoryUser user);
        /// <summary>
        /// The id of the privilege that decides the task: positive when it grants, negative when it
        /// denies, 0 when none covers it.
        /// </summary>
        int FindPrivilege(IUserDirectoryUser user, in ScopedTask scopedTask);
    }

    /// <summary>
    /// A task (a value of the product's secured-task enum), optionally limited to one environment.
    /// </summary>
    public readonly struct ScopedTask
    {
        public ScopedTask(Enum task, int? environmentId)
        {
            this.Task = task ?? throw new ArgumentNullException(nameof(task));
            this.EnvironmentId = environmentId;
        }

        public Enum Task { get; }
        public int? EnvironmentId { get; }

        public override string ToString() => this.EnvironmentId == null ? this.Task.ToString() : this.Task + " (environment " + this.EnvironmentId + ")";
    }
}
