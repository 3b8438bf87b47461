/*
 * Maps one-letter string codes to display names and back, for ten fixed value sets. Each set is a
 * nested static class with the same members. GetName turns a code into its name, and Validate uses
 * GetName only to check a code. The private TryParseName turns a name back into its code. The
 * public TryParseName wraps it to return null on failure, and ParseName wraps it to throw. The
 * same letter can mean different things in different sets, so a stored code only has meaning
 * together with its class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Privobex.Data;

namespace Privobex.Otter.Data
{
    public static class Domains
    {
        /// <summary>
        /// Run states Pending, Executing and Completed, stored as P, X and C. The sibling classes
        /// below repeat this member layout with their own codes and names.
        /// </summary>
        [DbDataDomain]
        public static class ExecutionRunState
        {
            /// <summary>
            /// The codes are plain one-character strings rather than an enum, so every comparison
            /// is a string comparison; Executing is X, not E.
            /// </summary>
            public const string Pending = "P";
            public const string Executing = "X";
            public const string Completed = "C";
            /// <summary>
            /// Hands out the shared read-only wrapper, so callers can enumerate P, X, C in
            /// declaration order but cannot add, remove or replace entries.
            /// </summary>
            public static IEnumerable<string> GetValues() => values;
            /// <summary>
            /// LINQ builds a new array on every call, so a caller may change the copy without
            /// affecting values or other callers.
            /// </summary>
            public static string[] ToArray() => values.ToArray();
            /// <summary>
            /// The switch matches the exact, case-sensitive code: GetName("X") returns "Executing",
            /// while "x" or null fall to default and throw ArgumentOutOfRangeException for the code
            /// parameter.
            /// </summary>
            public static string GetName(string code)
            {
                switch (code)
                {
                    case Pending: return "Pending";
                    case Executing: return "Executing";
                    case Completed: return "Completed";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            /// <summary>
            /// Calls GetName only for its exception and discards the name, so a valid code passes
            /// silently and anything else throws ArgumentOutOfRangeException.
            /// </summary>
            public static void Validate(string code) => GetName(code);
            /// <summary>
            /// The out discard selects the private two-argument overload and drops its error, so
            /// this form returns the code or null and never throws.
            /// </summary>
            public static string TryParseName(string name) => TryParseName(name, out _);
            /// <summary>
            /// The private overload returns null exactly when it has set error, so the ?? branch
            /// rethrows that stored exception. ParseName("executing") gives "X", and
            /// ParseName("Done") throws ArgumentException.
            /// </summary>
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                // An empty string is handled like null, so ParseName("") throws
                // ArgumentNullException rather than ArgumentException.
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // The whole name is compared ordinally, ignoring only letter case, with no
                // trimming, so " Pending" fails. The literals returned here must stay equal to the
                // constants above, or parse then GetName would not round-trip.
                var code = name.Equals("Pending", StringComparison.OrdinalIgnoreCase) ? "P" :
                  name.Equals("Executing", StringComparison.OrdinalIgnoreCase) ? "X" :
                  name.Equals("Completed", StringComparison.OrdinalIgnoreCase) ? "C" :
                  null;

                // Reaching null here means no name matched, and the message quotes the raw input.
                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            /// <summary>
            /// The initializer reads compile-time constants, so placing it after the methods
            /// changes nothing. Array.AsReadOnly wraps an array that nothing else references, which
            /// keeps the list fixed.
            /// </summary>
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                Pending,
                Executing,
                Completed
            });
        }
        /// <summary>
        /// Outcome of an execution: Normal, Warning or Error, stored as S, W and E.
        /// </summary>
        [DbDataDomain]
        public static class ExecutionStatus
        {
            /// <summary>
            /// Normal is stored as S, not N, so ParseName("Normal") yields "S" and GetName("N")
            /// throws.
            /// </summary>
            public const string Normal = "S";
            public const string Warning = "W";
            public const string Error = "E";
            public static IEnumerable<string> GetValues() => values;
            public static string[] ToArray() => values.ToArray();
            public static string GetName(string code)
            {
                switch (code)
                {
                    case Normal: return "Normal";
                    case Warning: return "Warning";
                    case Error: return "Error";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            public static void Validate(string code) => GetName(code);
            public static string TryParseName(string name) => TryParseName(name, out _);
            /// <summary>
            /// ParseName("WARNING") matches case-insensitively and returns "W", but
            /// ParseName("Warn") throws because only whole names match.
            /// </summary>
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // Each name maps to its own letter, and the order of the tests does not change the
                // result because no two names are equal ignoring case.
                var code = name.Equals("Normal", StringComparison.OrdinalIgnoreCase) ? "S" :
                  name.Equals("Warning", StringComparison.OrdinalIgnoreCase) ? "W" :
                  name.Equals("Error", StringComparison.OrdinalIgnoreCase) ? "E" :
                  null;

                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            /// <summary>
            /// GetValues yields S, W, E in this order.
            /// </summary>
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                Normal,
                Warning,
                Error
            });
        }
        /// <summary>
        /// Kind of execution: Routine Configuration, Job or General, stored as C, J and G.
        /// </summary>
        [DbDataDomain]
        public static class ExecutionType
        {
            /// <summary>
            /// C here is the same letter as Completed in ExecutionRunState and Current in
            /// ConfigurationState, so the letter alone cannot tell the sets apart.
            /// </summary>
            public const string RoutineConfiguration = "C";
            public const string Job = "J";
            public const string General = "G";
            public static IEnumerable<string> GetValues() => values;
            public static string[] ToArray() => values.ToArray();
            public static string GetName(string code)
            {
                switch (code)
                {
                    // The display name contains a space and so differs from the constant's
                    // identifier.
                    case RoutineConfiguration: return "Routine Configuration";
                    case Job: return "Job";
                    case General: return "General";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            public static void Validate(string code) => GetName(code);
            public static string TryParseName(string name) => TryParseName(name, out _);
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // Parsing needs the spaced form: "routine configuration" gives "C", while
                // "RoutineConfiguration" makes the public TryParseName return null.
                var code = name.Equals("Routine Configuration", StringComparison.OrdinalIgnoreCase) ? "C" :
                  name.Equals("Job", StringComparison.OrdinalIgnoreCase) ? "J" :
                  name.Equals("General", StringComparison.OrdinalIgnoreCase) ? "G" :
                  null;

                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                RoutineConfiguration,
                Job,
                General
            });
        }
        /// <summary>
        /// How a server treats a routine configuration, from not detecting it to remediating
        /// immediately, stored as N, V, M and A.
        /// </summary>
        [DbDataDomain]
        public static class ServerRoutineConfigurationUsage
        {
            /// <summary>
            /// Each Description text equals the GetName result and the parse string for its
            /// constant. Changing one of the three without the others breaks the round trip between
            /// text and code.
            /// </summary>
            [Description("Do not detect")]
            public const string None = "N";
            [Description("Verify / report only")]
            public const string VerifyOnly = "V";
            [Description("Remediate On-demand")]
            public const string ManuallyRemediate = "M";
            [Description("Remediate Immediately")]
            public const string AutomaticallyRemediate = "A";
            public static IEnumerable<string> GetValues() => values;
            public static string[] ToArray() => values.ToArray();
            /// <summary>
            /// GetName returns the same wording as the Description attributes, so callers get the
            /// display text without reading attributes.
            /// </summary>
            public static string GetName(string code)
            {
                switch (code)
                {
                    case None: return "Do not detect";
                    case VerifyOnly: return "Verify / report only";
                    case ManuallyRemediate: return "Remediate On-demand";
                    case AutomaticallyRemediate: return "Remediate Immediately";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            public static void Validate(string code) => GetName(code);
            public static string TryParseName(string name) => TryParseName(name, out _);
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // The names contain spaces, a slash and a hyphen, and all must appear exactly,
                // since only letter case is ignored. "verify / REPORT only" gives "V", but
                // "verify/report only" returns null.
                var code = name.Equals("Do not detect", StringComparison.OrdinalIgnoreCase) ? "N" :
                  name.Equals("Verify / report only", StringComparison.OrdinalIgnoreCase) ? "V" :
                  name.Equals("Remediate On-demand", StringComparison.OrdinalIgnoreCase) ? "M" :
                  name.Equals("Remediate Immediately", StringComparison.OrdinalIgnoreCase) ? "A" :
                  null;

                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            /// <summary>
            /// GetValues yields these four codes in order from least to most action.
            /// </summary>
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                None,
                VerifyOnly,
                ManuallyRemediate,
                AutomaticallyRemediate
            });
        }
        /// <summary>
        /// Agent status Unknown, Updating, Ready or Error, stored as U, P, R and E.
        /// </summary>
        [DbDataDomain]
        public static class AgentStatusCode
        {
            public const string Unknown = "U";
            /// <summary>
            /// Updating is P because U is already Unknown, so ParseName("updating") returns "P",
            /// not "U".
            /// </summary>
            public const string Updating = "P";
            public const string Ready = "R";
            public const string Error = "E";
            public static IEnumerable<string> GetValues() => values;
            public static string[] ToArray() => values.ToArray();
            /// <summary>
            /// GetName("P") here returns "Updating", while ExecutionRunState.GetName("P") returns
            /// "Pending"; the caller must use the class that owns the column.
            /// </summary>
            public static string GetName(string code)
            {
                switch (code)
                {
                    case Unknown: return "Unknown";
                    case Updating: return "Updating";
                    case Ready: return "Ready";
                    case Error: return "Error";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            public static void Validate(string code) => GetName(code);
            public static string TryParseName(string name) => TryParseName(name, out _);
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // Four names are tested in turn. ParseName("ready") returns "R", and
                // ParseName("Online") throws ArgumentException.
                var code = name.Equals("Unknown", StringComparison.OrdinalIgnoreCase) ? "U" :
                  name.Equals("Updating", StringComparison.OrdinalIgnoreCase) ? "P" :
                  name.Equals("Ready", StringComparison.OrdinalIgnoreCase) ? "R" :
                  name.Equals("Error", StringComparison.OrdinalIgnoreCase) ? "E" :
                  null;

                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                Unknown,
                Updating,
                Ready,
                Error
            });
        }
        /// <summary>
        /// Shape of a variable's value: Scalar, Vector or Map, stored as S, V and M.
        /// </summary>
        [DbDataDomain]
        public static class VariableValueType
        {
            public const string Scalar = "S";
            public const string Vector = "V";
            public const string Map = "M";
            public static IEnumerable<string> GetValues() => values;
            public static string[] ToArray() => values.ToArray();
            /// <summary>
            /// GetName("M") returns "Map", and "m" throws ArgumentOutOfRangeException because the
            /// switch is case-sensitive.
            /// </summary>
            public static string GetName(string code)
            {
                switch (code)
                {
                    case Scalar: return "Scalar";
                    case Vector: return "Vector";
                    case Map: return "Map";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            public static void Validate(string code) => GetName(code);
            public static string TryParseName(string name) => TryParseName(name, out _);
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // Parsing ignores case, so "VECTOR" gives "V", even though GetName insists on the
                // upper-case code.
                var code = name.Equals("Scalar", StringComparison.OrdinalIgnoreCase) ? "S" :
                  name.Equals("Vector", StringComparison.OrdinalIgnoreCase) ? "V" :
                  name.Equals("Map", StringComparison.OrdinalIgnoreCase) ? "M" :
                  null;

                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            /// <summary>
            /// GetValues yields S, V, M, and ToArray returns a three-element copy.
            /// </summary>
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                Scalar,
                Vector,
                Map
            });
        }
        /// <summary>
        /// Job life-cycle states Pending, Running, Completed, Faulted and Disabled, stored as P, R,
        /// C, F and D. This is the largest set here.
        /// </summary>
        [DbDataDomain]
        public static class JobStateCode
        {
            public const string Pending = "P";
            public const string Running = "R";
            public const string Completed = "C";
            public const string Faulted = "F";
            /// <summary>
            /// Disabled is D, the same letter Disconnected uses in AgentConnectionStatusCode and
            /// Drifted uses in ConfigurationState.
            /// </summary>
            public const string Disabled = "D";
            public static IEnumerable<string> GetValues() => values;
            public static string[] ToArray() => values.ToArray();
            /// <summary>
            /// GetName("F") returns "Faulted". Any code outside the five, including an empty
            /// string, throws.
            /// </summary>
            public static string GetName(string code)
            {
                switch (code)
                {
                    case Pending: return "Pending";
                    case Running: return "Running";
                    case Completed: return "Completed";
                    case Faulted: return "Faulted";
                    case Disabled: return "Disabled";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            public static void Validate(string code) => GetName(code);
            public static string TryParseName(string name) => TryParseName(name, out _);
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // ParseName("faulted") returns "F". A name such as "Failed" matches none of the
                // five and leads to ArgumentException.
                var code = name.Equals("Pending", StringComparison.OrdinalIgnoreCase) ? "P" :
                  name.Equals("Running", StringComparison.OrdinalIgnoreCase) ? "R" :
                  name.Equals("Completed", StringComparison.OrdinalIgnoreCase) ? "C" :
                  name.Equals("Faulted", StringComparison.OrdinalIgnoreCase) ? "F" :
                  name.Equals("Disabled", StringComparison.OrdinalIgnoreCase) ? "D" :
                  null;

                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            /// <summary>
            /// GetValues yields P, R, C, F, D, and ToArray returns a five-element copy.
            /// </summary>
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                Pending,
                Running,
                Completed,
                Faulted,
                Disabled
            });
        }
        /// <summary>
        /// Agent connection status Active, Disconnected or Rejected, stored as A, D and R.
        /// </summary>
        [DbDataDomain]
        public static class AgentConnectionStatusCode
        {
            public const string Active = "A";
            public const string Disconnected = "D";
            public const string Rejected = "R";
            public static IEnumerable<string> GetValues() => values;
            public static string[] ToArray() => values.ToArray();
            /// <summary>
            /// GetName("R") returns "Rejected" here but "Ready" in AgentStatusCode, so the two
            /// status sets cannot share a lookup.
            /// </summary>
            public static string GetName(string code)
            {
                switch (code)
                {
                    case Active: return "Active";
                    case Disconnected: return "Disconnected";
                    case Rejected: return "Rejected";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            public static void Validate(string code) => GetName(code);
            public static string TryParseName(string name) => TryParseName(name, out _);
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // ParseName("DISCONNECTED") returns "D", and an empty name throws
                // ArgumentNullException from the check above.
                var code = name.Equals("Active", StringComparison.OrdinalIgnoreCase) ? "A" :
                  name.Equals("Disconnected", StringComparison.OrdinalIgnoreCase) ? "D" :
                  name.Equals("Rejected", StringComparison.OrdinalIgnoreCase) ? "R" :
                  null;

                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                Active,
                Disconnected,
                Rejected
            });
        }
        /// <summary>
        /// State of a configuration compared with its expected form: Current, Drifted or Unknown,
        /// stored as C, D and U.
        /// </summary>
        [DbDataDomain]
        public static class ConfigurationState
        {
            public const string Current = "C";
            public const string Drifted = "D";
            public const string Unknown = "U";
            public static IEnumerable<string> GetValues() => values;
            public static string[] ToArray() => values.ToArray();
            /// <summary>
            /// GetName("U") returns "Unknown", as AgentStatusCode does for the same letter, but the
            /// two sets differ in their other codes.
            /// </summary>
            public static string GetName(string code)
            {
                switch (code)
                {
                    case Current: return "Current";
                    case Drifted: return "Drifted";
                    case Unknown: return "Unknown";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            public static void Validate(string code) => GetName(code);
            public static string TryParseName(string name) => TryParseName(name, out _);
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // ParseName("drifted") returns "D", and TryParseName("Drift") returns null because
                // partial names are not matched.
                var code = name.Equals("Current", StringComparison.OrdinalIgnoreCase) ? "C" :
                  name.Equals("Drifted", StringComparison.OrdinalIgnoreCase) ? "D" :
                  name.Equals("Unknown", StringComparison.OrdinalIgnoreCase) ? "U" :
                  null;

                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                Current,
                Drifted,
                Unknown
            });
        }
        /// <summary>
        /// Cluster node kinds Web and Service, stored as W and S. This is the smallest set, yet it
        /// keeps the full member layout.
        /// </summary>
        [DbDataDomain]
        public static class ClusterNodeTypes
        {
            public const string Web = "W";
            public const string Service = "S";
            public static IEnumerable<string> GetValues() => values;
            public static string[] ToArray() => values.ToArray();
            /// <summary>
            /// GetName("S") returns "Service", while ExecutionStatus.GetName("S") returns "Normal".
            /// </summary>
            public static string GetName(string code)
            {
                switch (code)
                {
                    case Web: return "Web";
                    case Service: return "Service";
                    default: throw new ArgumentOutOfRangeException("code");
                }
            }
            public static void Validate(string code) => GetName(code);
            public static string TryParseName(string name) => TryParseName(name, out _);
            public static string ParseName(string name) => TryParseName(name, out var error) ?? throw error;
            private static string TryParseName(string name, out Exception error)
            {
                if (string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException("name");
                    return null;
                }

                // With two names, any text other than a case variant of "Web" or "Service" returns
                // null, and ParseName then throws ArgumentException.
                var code = name.Equals("Web", StringComparison.OrdinalIgnoreCase) ? "W" :
                  name.Equals("Service", StringComparison.OrdinalIgnoreCase) ? "S" :
                  null;

                if (code == null)
                {
                    error = new ArgumentException("Domain name " + name + " is not valid.");
                    return null;
                }

                error = null;
                return code;
            }
            /// <summary>
            /// GetValues yields W then S, and ToArray returns a two-element copy.
            /// </summary>
            private static readonly ReadOnlyCollection<string> values = Array.AsReadOnly(new string[]
            {
                Web,
                Service
            });
        }
    }
}
