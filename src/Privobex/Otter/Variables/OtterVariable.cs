/*
 * Wraps a stored variable row as a runtime variable for the execution engine. It decodes the row's
 * UTF-8 bytes and, for vector and map types, parses the text into nested runtime values. Scope
 * flags record whether the row is tied to a server, an environment or a server role.
 * ExpandValueAsync replaces Value with the result of a caller-supplied evaluator when the row asks
 * for evaluation. An async-local set of names being expanded detects a variable that reaches
 * itself again. Static getters load rows for a scope, and GetCascadedVariable picks the most
 * specific match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Executer;
using Inedo.ExecutionEngine.Variables;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Variables
{
    public class OtterVariable : IRuntimeVariable
    {
        /// <summary>
        /// AsyncLocal keeps one set per logical call flow, so expansions nested inside one
        /// evaluation share it while unrelated concurrent expansions do not.
        /// </summary>
        private static readonly AsyncLocal<HashSet<string>> recursionCheck = new AsyncLocal<HashSet<string>>();

        public OtterVariable(Data.Tables.Variables variable)
        {
            if (variable == null)
                throw new ArgumentNullException(nameof(variable));

            this.Id = variable.Variable_Id;
            this.Name = new RuntimeVariableName(variable.Variable_Name, GetRuntimeValueType(variable.ValueType_Code));
            this.ServerId = variable.Server_Id;
            this.EnvironmentId = variable.Environment_Id;
            this.ServerRoleId = variable.ServerRole_Id;
            this.Sensitive = variable.Sensitive_Indicator;
            this.EvaluateVariables = variable.EvaluateVariables_Indicator;

            // UnprocessedValue keeps the decoded text as stored, while Value holds the parsed form
            // that ExpandValueAsync may later replace.
            var rawValue = PrivobexLib.UTF8Encoding.GetString(variable.Variable_Value);
            this.Value = GetProcessedValue(rawValue, this.Name.Type);
            this.UnprocessedValue = rawValue;

            // Each non-null id adds its own flag on top of Global, so a row tied to both a server
            // and a role carries both flags.
            var scope = OtterVariableScope.Global;
            if (this.ServerId != null)
                scope |= OtterVariableScope.Server;
            if (this.EnvironmentId != null)
                scope |= OtterVariableScope.Environment;
            if (this.ServerRoleId != null)
                scope |= OtterVariableScope.ServerRole;

            this.Scope = scope;
        }

        public RuntimeVariableName Name { get; }
        public RuntimeValue Value { get; private set; }
        public OtterVariableScope Scope { get; }
        public string UnprocessedValue { get; }
        public bool Sensitive { get; }
        public bool EvaluateVariables { get; }
        public int Id { get; }
        public int? ServerId { get; }
        public int? EnvironmentId { get; }
        public int? ServerRoleId { get; }
        public bool HasMultipleScopes
        {
            get
            {
                // True when more than one bit is set, because i & (i - 1) clears the lowest bit;
                // for flags worth 2 and 4, i = 6 and 6 & 5 = 4, so true, while 4 alone gives 4 & 3
                // = 0.
                var i = (int)this.Scope;
                return i > 0 && (i & (i - 1)) != 0;
            }
        }

        public override string ToString() => $"{this.Name} = {this.Value}";

        public async Task ExpandValueAsync(Func<RuntimeValue, ValueTask<RuntimeValue>> evaluateAsync)
        {
            // Rows without the evaluate flag, or calls with a null evaluator, keep their parsed
            // value.
            if (!this.EvaluateVariables || evaluateAsync == null)
                return;

            // The first variable in a flow creates the set. A nested expansion that finds its name
            // already present, ignoring case, is a cycle, such as A expanding B which expands A
            // again.
            var vars = recursionCheck.Value;
            if (vars == null)
            {
                vars = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { this.Name.Name };
                recursionCheck.Value = vars;
            }
            else if (!vars.Add(this.Name.Name))
            {
                throw new VariableEvaluationException($"Error evaluating expression: Variable {this.Name} references itself.");
            }
            try
            {
                var newValue = await evaluateAsync(this.Value).ConfigureAwait(false);
                this.Value = newValue;
            }
            finally
            {
                // The name is removed even when evaluation fails, so the same variable can be
                // expanded again later; clearing an empty set resets the flow for the next
                // top-level expansion.
                vars.Remove(this.Name.Name);
                if (vars.Count == 0)
                    recursionCheck.Value = null;
            }
        }
        RuntimeValue IRuntimeVariable.GetValue() => this.Value;

        /// <summary>
        /// Maps the type codes S, V and M, the same codes VariableInputData produces, to runtime
        /// value types.
        /// </summary>
        private static RuntimeValueType GetRuntimeValueType(string code)
        {
            return AH.Switch<string, RuntimeValueType>(code)
                .Case("S", RuntimeValueType.Scalar)
                .Case("V", RuntimeValueType.Vector)
                .Case("M", RuntimeValueType.Map)
                .End();
        }
        /// <summary>
        /// Converts parsed text recursively: arrays and maps recurse into their items, literals
        /// become scalars, and any other fragment kind becomes a scalar message naming its type.
        /// </summary>
        private static RuntimeValue GetProcessedValue(TextValueFragment value)
        {
            switch (value)
            {
                case ArrayTextValue array:
                    return new RuntimeValue(array.Items.Select(i => GetProcessedValue(i)));
                case MapTextValue map:
                    return new RuntimeValue(map.Map.ToDictionary(v => v.Key, v => GetProcessedValue(v.Value)));
                case LiteralTextValue literal:
                    return new RuntimeValue(literal.Text);
                default:
                    return $"<{value.GetType().Name} is invalid>";
            }
        }
        private static RuntimeValue GetProcessedValue(string unprocessedValue, RuntimeValueType type)
        {
            // Scalar text is never parsed, so a scalar that looks like @(...) keeps its literal
            // text.
            if (type == RuntimeValueType.Scalar)
                return new RuntimeValue(unprocessedValue);

            var parsed = ProcessedString.Parse(unprocessedValue);
            return GetProcessedValue(parsed.Value);
        }

#region Static Getters
        public static IEnumerable<OtterVariable> GetVariablesForScope(int? serverId = null, int? environmentId = null, int? serverRoleId = null)
        {
            return DB.Variables_GetVariablesForScope(serverId, environmentId, serverRoleId)
                .Select(v => new OtterVariable(v));
        }
        public static IEnumerable<OtterVariable> GetVariablesAccessibleFromScope(int? serverId = null, int? environmentId = null, int? serverRoleId = null, string variableName = null, bool? expandRolesAndEnvironments = null, bool? includeSystemVariables = null)
        {
            return DB.Variables_GetVariablesAccessibleFromScope(serverId, environmentId, serverRoleId, variableName, expandRolesAndEnvironments, includeSystemVariables)
                .Select(v => new OtterVariable(v));
        }
        public static OtterVariable GetCascadedVariable(string variableName, int? serverId = null, int? environmentId = null, int? serverRoleId = null, bool? expandRolesAndEnvironments = null, bool? includeSystemVariables = null)
        {
            // An empty name is rejected the same way as a null one.
            if (string.IsNullOrEmpty(variableName))
                throw new ArgumentNullException(nameof(variableName));

            // Among rows with the requested name, the highest Scope value wins; ties go to an
            // exact server role match and then an exact environment match, and two nulls also
            // count as equal. Returns null when no row matches.
            return GetVariablesAccessibleFromScope(serverId, environmentId, serverRoleId, variableName, expandRolesAndEnvironments, includeSystemVariables)
                .Where(v => string.Equals(v.Name.Name, variableName, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(v => v.Scope)
                .ThenByDescending(v => v.ServerRoleId == serverRoleId) // if you specified a serverRoleId, and 2 variables are defined in game, I want the one scoped to the role
                .ThenByDescending(v => v.EnvironmentId == environmentId)
                .FirstOrDefault();
        }
#endregion
    }
}
