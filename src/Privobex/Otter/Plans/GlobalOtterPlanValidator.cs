/*
 * Hooks a validator into the execution engine's compiler so that each statement it validates gets
 * checked against rules specific to Otter. The handler looks at the statement's type and hands it
 * to a matching overload. Action statements must name an operation known to the extension manager.
 * Execution directives may set an ExecutionPolicy flag only to a recognized value. Context
 * statements must name a server, directory or role context. Problems are reported through the
 * event args as errors, not thrown.
 */
using System;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Parser;

namespace Privobex.Otter.Plans
{
    public static class GlobalOtterPlanValidator
    {
        /// <summary>
        /// Each call adds another subscription, so call this once at startup or every statement
        /// will be checked and reported more than once.
        /// </summary>
        public static void Initialize() => Compiler.GlobalValidateStatement += HandleValidateStatement;

        /// <summary>
        /// Statement types that match none of these four checks pass through with no errors added.
        /// </summary>
        private static void HandleValidateStatement(object sender, ValidateStatementEventArgs e)
        {
            if (e.Statement is ExecutionDirectiveStatement directive)
            {
                Validate(directive, e);
                return;
            }

            if (e.Statement is SetContextStatement setContext)
            {
                Validate(setContext, e);
                return;
            }

            if (e.Statement is ContextIterationStatement iterateContext)
            {
                Validate(iterateContext, e);
                return;
            }

            if (e.Statement is ActionStatement action)
            {
                Validate(action, e);
                return;
            }
        }

        private static void Validate(ActionStatement statement, ValidateStatementEventArgs e)
        {
            // A null lookup result means no loaded extension supplies this operation, so the plan
            // cannot run it.
            if (ExtensionsManager.TryGetOperation(statement.ActionName.Namespace, statement.ActionName.Name) == null)
                e.AddError($@"Unknown operation ""{statement.ActionName.FullName}"".");
        }

        private static void Validate(ExecutionDirectiveStatement statement, ValidateStatementEventArgs e)
        {
            // Only the ExecutionPolicy flag is checked here; every other flag is accepted without
            // looking at it.
            foreach (var flag in statement.Flags)
            {
                if (string.Equals(flag.Key, "ExecutionPolicy", StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrEmpty(flag.Value))
                        e.AddError($"ExecutionPolicy flag requires a value to be specified. Valid values are \"OnChange\" or \"always\"");
                    else if (!string.Equals(flag.Value, "onchange", StringComparison.OrdinalIgnoreCase) && !string.Equals(flag.Value, "always", StringComparison.OrdinalIgnoreCase))
                        e.AddError($"ExecutionPolicy {flag.Value} is invalid. Valid values are \"OnChange\" or \"always\"");
                }
            }
        }

        private static void Validate(SetContextStatement statement, ValidateStatementEventArgs e)
        {
            Validate(statement.ContextType, e);
        }

        private static void Validate(ContextIterationStatement statement, ValidateStatementEventArgs e)
        {
            Validate(statement.ContextType, e);
        }

        private static void Validate(string contextType, ValidateStatementEventArgs e)
        {
            // The match ignores case, so "Server" or "ROLE" is accepted, while a value such as
            // "host" adds an error.
            if (!(string.Equals(contextType, "server", StringComparison.OrdinalIgnoreCase) || string.Equals(contextType, "directory", StringComparison.OrdinalIgnoreCase) || string.Equals(contextType, "role", StringComparison.OrdinalIgnoreCase)))
                e.AddError($"Invalid context \"{contextType}\" in \"for\" statement. Valid contexts are \"server\" or \"directory\" or \"role\"");
        }
    }
}
