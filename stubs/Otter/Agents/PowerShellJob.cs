// Replaces the PowerShell host job (ExecutePowerShellJob) and the script variable reader
// (PowerShellScriptRunner.ExtractVariables). PowerShell does not run under Mono: the job runs the
// script with the executable named by PRIVOBEX_POWERSHELL_EXE (default "pwsh") on the agent,
// with each variable set first, and returns its output lines.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Inedo.ExecutionEngine;
using Privobex.Agents;
using Privobex.Extensibility.Operations;

namespace Privobex.Agents
{
    public sealed class ExecutePowerShellJob : RemoteJob
    {
        public string ScriptText { get; set; }
        public bool CollectOutput { get; set; }
        public IDictionary<string, string> Variables { get; set; } = new Dictionary<string, string>();

        public override async Task<object> ExecuteAsync(CancellationToken cancellationToken)
        {
            var script = new StringBuilder();
            foreach (var v in this.Variables ?? new Dictionary<string, string>())
                script.Append('$').Append(v.Key).Append(" = '").Append((v.Value ?? string.Empty).Replace("'", "''")).Append("'\n");
            script.Append(this.ScriptText);

            var startInfo = new ProcessStartInfo(Environment.GetEnvironmentVariable("PRIVOBEX_POWERSHELL_EXE") ?? "pwsh", "-NoProfile -NonInteractive -Command -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            var result = new Result();
            using (var process = Process.Start(startInfo))
            using (cancellationToken.Register(() => { try { process.Kill(); } catch { } }))
            {
                var error = process.StandardError.ReadToEndAsync();
                await process.StandardInput.WriteAsync(script.ToString()).ConfigureAwait(false);
                process.StandardInput.Close();
                string line;
                while ((line = await process.StandardOutput.ReadLineAsync().ConfigureAwait(false)) != null)
                {
                    if (this.CollectOutput)
                        result.Output.Add(line);
                    else
                        this.Log(MessageLevel.Information, line);
                }
                foreach (var errorLine in (await error.ConfigureAwait(false)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    this.Log(MessageLevel.Error, errorLine.TrimEnd('\r'));
                process.WaitForExit();
                cancellationToken.ThrowIfCancellationRequested();
                result.ExitCode = process.ExitCode;
            }

            return result;
        }

        public override void Serialize(Stream stream)
        {
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(this.ScriptText ?? string.Empty);
            writer.Write(this.CollectOutput);
            var variables = this.Variables ?? new Dictionary<string, string>();
            writer.Write(variables.Count);
            foreach (var v in variables)
            {
                writer.Write(v.Key);
                writer.Write(v.Value ?? string.Empty);
            }
            writer.Flush();
        }
        public override void Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            this.ScriptText = reader.ReadString();
            this.CollectOutput = reader.ReadBoolean();
            int count = reader.ReadInt32();
            this.Variables = new Dictionary<string, string>();
            for (int i = 0; i < count; i++)
                this.Variables[reader.ReadString()] = reader.ReadString();
        }
        public override void SerializeResponse(Stream stream, object result)
        {
            var r = (Result)result;
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(r.ExitCode);
            writer.Write(r.Output.Count);
            foreach (var line in r.Output)
                writer.Write(line);
            writer.Flush();
        }
        public override object DeserializeResponse(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            var r = new Result { ExitCode = reader.ReadInt32() };
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                r.Output.Add(reader.ReadString());
            return r;
        }

        public sealed class Result
        {
            public int ExitCode { get; set; }
            public List<string> Output { get; } = new List<string>();
        }
    }
}

namespace Privobex.Otter.PowerShell
{
    public static class PowerShellScriptRunner
    {
        private static readonly Regex VariableReference = new Regex(@"\$(?<name>[A-Za-z0-9_]+)", RegexOptions.Compiled);

        /// <summary>The script's $name references that have a value in the execution.</summary>
        public static IDictionary<string, string> ExtractVariables(string script, IOperationExecutionContext context)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var name in VariableReference.Matches(script ?? string.Empty).Cast<Match>().Select(m => m.Groups["name"].Value).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var value = context.TryGetVariableValue(new RuntimeVariableName(name, RuntimeValueType.Scalar));
                if (value != null)
                    result[name] = value.Value.AsString();
            }
            return result;
        }
    }
}
