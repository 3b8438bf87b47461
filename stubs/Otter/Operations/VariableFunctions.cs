// Replaces the SDK's variable function bases and context (Privobex.Extensibility.VariableFunctions:
// VariableFunction.Evaluate, ScalarVariableFunction, VectorVariableFunction, IAsyncVariableFunction,
// IVariableFunctionContext); the legacy scalar form takes the same context as an IOtterContext.
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Inedo.ExecutionEngine;
using Privobex.Otter;

namespace Privobex.Extensibility.VariableFunctions
{
    /// <summary>Where a function is evaluated: the execution's environment, project and server.</summary>
    public interface IVariableFunctionContext
    {
        int? ProjectId { get; }
        int? EnvironmentId { get; }
        int? ServerId { get; }
    }

    public interface IAsyncVariableFunction
    {
        Task<RuntimeValue> EvaluateAsync(IVariableFunctionContext context);
    }

    public abstract partial class VariableFunction
    {
        public abstract RuntimeValue Evaluate(IVariableFunctionContext context);
    }

    /// <summary>A function returning one value; null becomes the empty string.</summary>
    public abstract class ScalarVariableFunction : VariableFunction
    {
        public sealed override RuntimeValue Evaluate(IVariableFunctionContext context) => new RuntimeValue(this.EvaluateScalar(context)?.ToString());

        protected virtual object EvaluateScalar(IVariableFunctionContext context)
        {
            if (context is IOtterContext otterContext)
                return this.EvaluateScalar(otterContext);
            throw new NotSupportedException(this.GetType().Name + " needs an Otter execution context.");
        }
        protected virtual object EvaluateScalar(IOtterContext context) => throw new NotImplementedException(this.GetType().Name + " does not evaluate a scalar.");
    }

    /// <summary>A function returning a list; each item becomes a scalar.</summary>
    public abstract class VectorVariableFunction : VariableFunction
    {
        public sealed override RuntimeValue Evaluate(IVariableFunctionContext context)
            => new RuntimeValue((this.EvaluateVector(context) ?? new object[0]).Cast<object>().Select(o => new RuntimeValue(o?.ToString())));

        protected abstract IEnumerable EvaluateVector(IVariableFunctionContext context);
    }
}
