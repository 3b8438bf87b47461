// Replaces the script execution engine's component calls (outside code): finds operations and
// variable functions by their [ScriptAlias]/[ScriptNamespace] attributes, sets their arguments,
// calls them and writes [Output] properties back to variables. No script parsing or flow.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Privobex.Extensibility;
using Privobex.Extensibility.Agents;
using Privobex.Extensibility.Configurations;
using Privobex.Extensibility.Operations;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.VariableFunctions;
using Privobex.Otter;

namespace Inedo.ExecutionEngine.Executer
{
    /// <summary>The execution an operation or function runs in, with its variables.</summary>
    public sealed class StandInExecutionContext : IOperationCollectionContext, IOtterContext
    {
        private readonly Dictionary<RuntimeVariableName, RuntimeValue> variables = new Dictionary<RuntimeVariableName, RuntimeValue>();

        public StandInExecutionContext(int executionId, ILogSink log)
        {
            this.ExecutionId = executionId;
            this.Log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public int ExecutionId { get; }
        public int? ServerId { get; set; }
        public string ServerName { get; set; }
        public int? ServerRoleId { get; set; }
        public int? EnvironmentId { get; set; }
        public string EnvironmentName { get; set; }
        public int? ProjectId { get; set; }
        public int? JobId { get; set; }
        public RaftRepository2 Raft { get; set; }
        public Agent Agent { get; set; }
        public CancellationToken CancellationToken { get; set; }
        public ILogSink Log { get; }
        int? IOtterContext.ExecutionId => this.ExecutionId;

        public RuntimeValue? TryGetVariableValue(RuntimeVariableName name) => this.variables.TryGetValue(name, out var value) ? value : (RuntimeValue?)null;
        public void SetVariableValue(RuntimeVariableName name, RuntimeValue value) => this.variables[name] = value;
    }

    public static class ScriptEngineStandIn
    {
        /// <summary>
        /// Runs the operation named Name or Ns::Name with the arguments given by script alias. An
        /// [Output] argument names the variable that receives the property's value; the property
        /// holds that name until the operation sets it. A collecting operation returns what it
        /// collected.
        /// </summary>
        public static async Task<PersistedConfiguration> ExecuteOperationAsync(string name, IDictionary<string, string> arguments, StandInExecutionContext context)
        {
            var type = FindOperation(name) ?? throw new ExecutionFailureException($"Unable to resolve operation \"{name}\".");
            var operation = (Operation)Activator.CreateInstance(type);
            operation.Logger = context.Log;

            var outputs = new Dictionary<PropertyInfo, string>();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite))
            {
                var alias = property.GetCustomAttributes<ScriptAliasAttribute>().Select(a => a.Alias).FirstOrDefault(a => arguments != null && arguments.ContainsKey(a));
                if (property.IsDefined(typeof(OutputAttribute)))
                {
                    var variable = alias != null ? arguments[alias] : property.GetCustomAttribute<DefaultValueAttribute>()?.Value as string;
                    if (!string.IsNullOrEmpty(variable))
                        property.SetValue(operation, outputs[property] = variable);
                }
                else if (alias != null)
                {
                    property.SetValue(operation, Convert(Expand(arguments[alias], context), property.PropertyType));
                }
                else if (property.IsDefined(typeof(Inedo.Documentation.RequiredAttribute)))
                {
                    throw new ExecutionFailureException($"Missing required argument {property.Name} of {name}.");
                }
            }

            PersistedConfiguration collected = null;
            if (operation is ExecuteOperation execute)
                await execute.ExecuteAsync(context).ConfigureAwait(false);
            else if (operation is CollectOperation collect)
                collected = await collect.CollectConfigAsync(context).ConfigureAwait(false);
            else
                throw new ExecutionFailureException($"{name} is not an operation the engine can run.");

            foreach (var output in outputs)
                context.SetVariableValue(RuntimeVariableName.Parse(output.Value), new RuntimeValue(output.Key.GetValue(operation)?.ToString()));

            return collected;
        }

        /// <summary>Evaluates $Name(args...): arguments go to the [VariableFunctionParameter] positions.</summary>
        public static async Task<RuntimeValue> EvaluateFunctionAsync(string name, IReadOnlyList<string> arguments, StandInExecutionContext context)
        {
            var type = FindFunction(name) ?? throw new VariableEvaluationException($"Unknown variable function ${name}.");
            var function = (VariableFunction)Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var parameter = property.GetCustomAttribute<VariableFunctionParameterAttribute>();
                if (parameter != null && arguments != null && parameter.Index < arguments.Count)
                    property.SetValue(function, Convert(Expand(arguments[parameter.Index], context), property.PropertyType));
            }

            if (function is IAsyncVariableFunction asyncFunction)
                return await asyncFunction.EvaluateAsync(context).ConfigureAwait(false);
            return function.Evaluate(context);
        }

        /// <summary>The operation that plan validation finds under the same name.</summary>
        private static Type FindOperation(string name)
        {
            var qualified = QualifiedName.TryParse(name);
            return qualified == null ? null : ExtensionsManager.TryGetOperation(qualified.Namespace, qualified.Name);
        }

        /// <summary>A function whose first alias is the name comes before one that has it as a later alias.</summary>
        private static Type FindFunction(string name)
        {
            return Components(typeof(VariableFunction))
                .Select(t => new { Type = t, Aliases = t.GetCustomAttributes<ScriptAliasAttribute>(false).Select(a => a.Alias).ToList() })
                .Where(t => t.Aliases.Contains(name, StringComparer.OrdinalIgnoreCase))
                .OrderBy(t => string.Equals(t.Aliases[0], name, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .Select(t => t.Type)
                .FirstOrDefault();
        }

        private static IEnumerable<Type> Components(Type baseType) => typeof(ScriptEngineStandIn).Assembly.GetTypes().Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);

        private static string Expand(string value, StandInExecutionContext context)
        {
            if (value != null && value.StartsWith("$") && RuntimeVariableName.IsLegalVariableName(value.Substring(1)))
                return context.TryGetVariableValue(RuntimeVariableName.Parse(value))?.AsString() ?? throw new VariableEvaluationException($"Variable {value} is not set.");
            return value;
        }

        private static object Convert(string value, Type type)
        {
            if (type == typeof(string))
                return value;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (string.IsNullOrEmpty(value))
                return underlying == type && type.IsValueType ? Activator.CreateInstance(type) : null;
            return TypeDescriptor.GetConverter(underlying).ConvertFromInvariantString(value);
        }
    }
}
