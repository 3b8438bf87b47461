using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Agents;
using Inedo.Documentation;
using Inedo.ExecutionEngine;
using Privobex.Extensibility;
using Privobex.Extensibility.VariableFunctions;
using Privobex.Otter.PowerShell;

namespace Privobex.Otter.Extensions.VariableFunctions.PowerShell
{
    [ScriptAlias("PSEval")]
    [Description("Returns the result of a PowerShell script.")]
    [Tag("powershell")]
    [Example(@"
# set the $NextYear variable to the value of... next year
set $PowershellScript = >>
(Get-Date).year + 1
>>;

set $NextYear = $PSEval($PowershellScript);

Log-Information $NextYear;

##############
# draw an otter to the Otter execution log

set $Otter = >>
""`n"" + [System.Text.Encoding]::UTF8.GetString([System.Convert]::FromBase64String(""ICAgICAgLi0tLS0uX18NCiAgICAgLyBjICBeICBfYDsNCiAgICAgfCAgICAgLi0tJw0KICAgICAgXCAgICgNCiAgICAgIC8gIC0uXA0KICAgICAvIC4gICBcDQogICAgLyAgXCAgICB8DQogICA7ICAgIGAtLiBgLg0KICAgfCAgICAgIC9gJy5gLg0KICAgfCAgICAgIHwgICBcIFwNCiAgIHwgICAgX198ICAgIGAnDQogICA7ICAgLyAgIFwgDQogICwnICAgICAgICB8DQogKF9gJy0tLS5fIC8tLSwNCiAgIGAnLS0tLl9gJy0tLS4uX18NCiAgICAgICAgICBgJycnJy0tLCApDQogICAgICAgICAgICBfLi0nYCxgDQogICAgICAgICAgICAgYGBgYA==""))
>>;

Log-Information $PSEval($Otter);
")]
    public sealed class PSEvalVariableFunction : VariableFunction, IAsyncVariableFunction
    {
        [DisplayName("script")]
        [Description("The PowerShell script to execute. This should be an expression.")]
        [VariableFunctionParameter(0)]
        public string ScriptText { get; set; }

        public async Task<RuntimeValue> EvaluateAsync(IVariableFunctionContext context)
        {
            // Only an operation execution context supplies the Agent and CancellationToken used
            // below, so any other context is rejected.
            if (!(context is Privobex.Extensibility.Operations.IOperationExecutionContext execContext))
                throw new System.NotSupportedException("This function can currently only be used within an execution.");

            // CollectOutput makes the agent return the script's output. Variables are taken from
            // the script text and the execution context.
            var job = new ExecutePowerShellJob
            {
                CollectOutput = true,
                ScriptText = this.ScriptText,
                Variables = PowerShellScriptRunner.ExtractVariables(this.ScriptText, execContext)
            };

            // The cast assumes this job always yields an ExecutePowerShellJob.Result. Any other
            // result type throws InvalidCastException.
            var result = (ExecutePowerShellJob.Result)await (await execContext.Agent.GetServiceAsync<IRemoteJobExecuter>()).ExecuteJobAsync(job, execContext.CancellationToken);
            // Exactly one output item becomes a scalar. Zero or several items become a list, so
            // empty output gives an empty list.
            if (result.Output.Count == 1)
                return (RuntimeValue)result.Output[0];
            else
                return new RuntimeValue(result.Output.Select(o => new RuntimeValue(o)));
        }

        /// <summary>
        /// This function has no synchronous path; callers must use EvaluateAsync.
        /// </summary>
        public override RuntimeValue Evaluate(IVariableFunctionContext context)
        {
            throw new System.NotSupportedException("This function can only be evaluated asynchronously.");
        }
    }
}
