/*
 * Reads the settings of an execution directive statement from its flag dictionary: the execution
 * policy, whether isolation is requested, and the credentials name.
 */
using System;
using System.Runtime.CompilerServices;
using Inedo.Diagnostics;
using Inedo.ExecutionEngine;
using Privobex.Otter;

namespace Privobex.Otter.Plans
{
    /// <summary>
    /// Provides extensions methods for plan statements.
    /// </summary>
    [UndisclosedAttribute]
    public static class StatementExtensions
    {
        /// <summary>
        /// Returns null when the flag is absent or its value is not recognized; "OnChange" maps to
        /// ExecuteOnChange and "Always" to AlwaysExecute, in any case.
        /// </summary>
        public static ExecutionPolicy? GetExecutionPolicy(this ExecutionDirectiveStatement statement)
        {
            if (statement == null)
                throw new ArgumentNullException(nameof(statement));

            string value;
            return !statement.Flags.TryGetValue("ExecutionPolicy", out value)
                ? (ExecutionPolicy?)null
                : !string.Equals(value, "onchange", StringComparison.OrdinalIgnoreCase) ? (!string.Equals(value, "always", StringComparison.OrdinalIgnoreCase) ? (ExecutionPolicy?)null : ExecutionPolicy.AlwaysExecute) : ExecutionPolicy.ExecuteOnChange;
        }

        /// <summary>
        /// Only the key's presence counts, so a flag with any value or no value gives true.
        /// </summary>
        public static bool Isolation(this ExecutionDirectiveStatement statement)
        {
            return (statement ?? throw new ArgumentNullException(nameof(statement))).Flags.ContainsKey("isolation");
        }

        /// <summary>
        /// Returns the flag's value, or the default when the flag is absent.
        /// </summary>
        public static string Credentials(this ExecutionDirectiveStatement statement)
        {
            return (statement ?? throw new ArgumentNullException(nameof(statement))).Flags.GetValueOrDefault("credentials");
        }
    }
}
