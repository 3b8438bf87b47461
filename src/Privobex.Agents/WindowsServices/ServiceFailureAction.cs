using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Privobex.WindowsServices
{
        /// <summary>
        /// Represents an action for the service control manager to take in response to a crash
        /// or other fatal error.
        /// </summary>
        [Undisclosed]
        public struct ServiceControllerAction : IEquatable<ServiceControllerAction>
        {
            private ServiceControllerActionType type;
            private int delay;

            public ServiceControllerAction(ServiceControllerActionType type, TimeSpan delay)
            {
                // Delay is stored as whole milliseconds in an int, so the range is 0 to about 24.8
                // days.
                if (delay.TotalMilliseconds < 0 || delay.TotalMilliseconds > int.MaxValue)
                    throw new ArgumentOutOfRangeException("delay");

                this.type = type;
                // Fractions of a millisecond are truncated, e.g. 1.9 ms is stored as 1.
                this.delay = (int)delay.TotalMilliseconds;
            }

            public static bool operator ==(ServiceControllerAction action1, ServiceControllerAction action2)
            {
                return action1.Equals(action2);
            }
            public static bool operator !=(ServiceControllerAction action1, ServiceControllerAction action2)
            {
                return !action1.Equals(action2);
            }

            /// <summary>
            /// Gets the type of action to take on failure.
            /// </summary>
            public ServiceControllerActionType Type => this.type;

            /// <summary>
            /// Gets or sets the amount of time to delay before taking the failure action.
            /// </summary>
            public TimeSpan Delay
            {
                // Rebuilt from the stored milliseconds, so reading back loses any sub-millisecond
                // part set earlier.
                get => new TimeSpan(0, 0, 0, 0, this.delay);
                set
                {
                    if (value.TotalMilliseconds < 0 || value.TotalMilliseconds > int.MaxValue)
                        throw new ArgumentOutOfRangeException();

                    this.delay = (int)value.TotalMilliseconds;
                }
            }

            public bool Equals(ServiceControllerAction other)
            {
                return this.type == other.type && this.delay == other.delay;
            }
            public override bool Equals(object obj)
            {
                return obj is ServiceControllerAction && this.Equals((ServiceControllerAction)obj);
            }
            public override int GetHashCode()
            {
                // The action type is shifted into the high bits and mixed with the delay; equal
                // actions always hash equally.
                return ((int)this.type << 24) ^ this.delay;
            }
            public override string ToString()
            {
                switch (this.Type)
                {
                    case ServiceControllerActionType.None:
                        return "Do nothing";

                    case ServiceControllerActionType.Reboot:
                        return string.Format("Restart the computer after {0}", this.Delay);

                    case ServiceControllerActionType.Restart:
                        return string.Format("Restart the service after {0}", this.Delay);

                    case ServiceControllerActionType.RunCommand:
                        return string.Format("Run the specified command after {0}", this.Delay);

                    default:
                        return "Unknown";
                }
            }
        }

    /// <summary>
    /// Defines a set of actions to take on crash or other fatal condition.
    /// </summary>
    [Undisclosed]
    public sealed class ServiceFailureActions
    {
        /// <summary>
        /// ResetPeriod is in seconds and null leaves it unspecified; the action list is copied so
        /// the caller's array cannot change it.
        /// </summary>
        public ServiceFailureActions(int? resetPeriod, string rebootMessage, string command, params ServiceControllerAction[] actions)
        {
            if (actions == null)
                throw new ArgumentNullException("actions");

            this.ResetPeriod = resetPeriod;
            this.RebootMessage = rebootMessage;
            this.Command = command;
            this.Actions = new List<ServiceControllerAction>(actions).AsReadOnly();
        }
        public ServiceFailureActions(int? resetPeriod, string rebootMessage, params ServiceControllerAction[] actions)
            : this(resetPeriod, rebootMessage, null, actions)
        {
        }
        public ServiceFailureActions(int? resetPeriod, params ServiceControllerAction[] actions)
            : this(resetPeriod, null, null, actions)
        {
        }

        /// <summary>
        /// Gets the time, in seconds, after which to reset the failure count.
        /// </summary>
        public int? ResetPeriod { get; }

        /// <summary>
        /// Gets the message to broadcast before rebooting on fail.
        /// </summary>
        public string RebootMessage { get; }

        /// <summary>
        /// Gets the command to be executed on failure.
        /// </summary>
        public string Command { get; }

        /// <summary>
        /// Gets the actions to perform on failure.
        /// </summary>
        public ReadOnlyCollection<ServiceControllerAction> Actions { get; }
    }
}
