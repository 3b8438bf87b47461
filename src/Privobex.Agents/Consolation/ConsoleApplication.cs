using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Privobex.Consolation
{
    /// <summary>
    /// Runs the [ConsoleCommand] method of a type named by the first argument. The other
    /// arguments set its parameters: -name=value, -name value or -flag for named options (also
    /// with -- or an alias), bare values for [PositionalArgument] parameters, in order.
    /// </summary>
    public static class ConsoleApplication
    {
        /// <summary>
        /// Runs the command; returns its exit code (0, or what an int command returns), 1 if it
        /// throws, 2 (after printing the usage) for an unknown command or a bad option.
        /// </summary>
        public static int Run(Type programType, string[] args)
        {
            // Only public static methods marked [ConsoleCommand] count as commands.
            var commands = programType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.IsDefined(typeof(ConsoleCommandAttribute)))
                .ToArray();

            // The first argument matches a method name or alias, ignoring case; the first match in
            // method order wins.
            var command = args.Length > 0 ? commands.FirstOrDefault(m => IsNamed(m, args[0])) : null;
            if (command == null)
            {
                // With no arguments at all, only the usage is printed.
                if (args.Length > 0)
                    Console.Error.WriteLine("Unknown command: {0}", args[0]);

                Console.Error.Write(GetUsage(programType, commands));
                return 2;
            }

            // One option per parameter, in parameter order, so the values passed to Invoke line up
            // with the signature.
            var options = command.GetParameters().Select(p => new CommandConsoleOption(p)).ToArray();
            var error = SetOptions(options, args);
            if (error == null)
            {
                // Checked only after all arguments are read, so a required option may appear
                // anywhere on the line.
                var missing = options.FirstOrDefault(o => o.IsRequired && o.CurrentValue == null);
                if (missing != null)
                    error = "Missing value for " + missing.Name + ".";
            }

            if (error != null)
            {
                Console.Error.WriteLine(error);
                Console.Error.Write(GetUsage(programType, commands));
                return 2;
            }

            try
            {
                // Options that were never set fall back to their DefaultValue.
                var result = command.Invoke(null, options.Select(o => o.CurrentValue ?? o.DefaultValue).ToArray());
                // Void methods and non-int results both give exit code 0.
                return result is int code ? code : 0;
            }
            catch (TargetInvocationException ex)
            {
                Console.Error.WriteLine("Error: {0}", ex.InnerException?.Message ?? ex.Message);
                return 1;
            }
        }

        private static string SetOptions(CommandConsoleOption[] options, string[] args)
        {
            var positional = options.Where(o => o.IsPositional).ToList();
            // Starts at 1 because args[0] is the command name.
            for (int i = 1; i < args.Length; i++)
            {
                var arg = args[i];
                // Any argument starting with - or / is taken as an option, so a bare "-5" cannot
                // fill a positional parameter.
                if (!arg.StartsWith("-") && !arg.StartsWith("/"))
                {
                    if (positional.Count == 0)
                        return "Unexpected argument: " + arg;

                    if (!TrySet(positional[0], arg, out var positionalError))
                        return positionalError;

                    // Positional parameters are filled strictly in declaration order.
                    positional.RemoveAt(0);
                    continue;
                }

                // All leading dashes and slashes are removed, so -x, --x and /x name the same
                // option.
                var name = arg.TrimStart('-', '/');
                string value = null;
                // Splits at the first = or :, e.g. "-out=a:b" gives name "out" and value "a:b".
                int equals = name.IndexOfAny(new[] { '=', ':' });
                if (equals >= 0)
                {
                    value = name.Substring(equals + 1);
                    name = name.Substring(0, equals);
                }

                var option = options.FirstOrDefault(o => o.IsNamed(name));
                if (option == null)
                    return "Unknown option: " + arg;

                // A positional parameter given by name leaves the queue, so the next bare value
                // goes to the one after it.
                positional.Remove(option);
                // A flag given a value, as in -flag=false, is parsed through SetValue instead.
                if (option.IsFlag && value == null)
                {
                    option.SetFlag(true);
                    continue;
                }

                if (value == null)
                {
                    // The next argument is taken as the value even when it starts with a dash.
                    if (++i >= args.Length)
                        return "Missing value for " + option.Name + ".";

                    value = args[i];
                }

                if (!TrySet(option, value, out var error))
                    return error;
            }

            return null;
        }

        private static bool TrySet(ConsoleOption option, string value, out string error)
        {
            try
            {
                option.SetValue(value);
                error = null;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is NotSupportedException || ex.InnerException is FormatException)
            {
                error = "Invalid value for " + option.Name + ": " + value;
                return false;
            }
        }

        private static bool IsNamed(MethodInfo method, string name)
        {
            return string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase)
                || method.GetCustomAttributes<ConsoleAliasAttribute>().Any(a => string.Equals(a.Alias, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The usage text: each command with its aliases and description, then its visible options.
        /// </summary>
        private static string GetUsage(Type programType, MethodInfo[] commands)
        {
            var text = new StringBuilder();
            var exeName = Path.GetFileName(programType.Assembly.Location);
            text.AppendLine("Usage: " + exeName + " <command> [options]");
            text.AppendLine();
            text.AppendLine("Commands:");
            foreach (var command in commands)
            {
                var names = new[] { command.Name }.Concat(command.GetCustomAttributes<ConsoleAliasAttribute>().Select(a => a.Alias));
                // Names are left-aligned and padded to 24 characters before the description.
                text.AppendFormat("  {0,-24}{1}", string.Join(", ", names), command.GetCustomAttribute<DescriptionAttribute>()?.Description);
                text.AppendLine();

                foreach (var option in command.GetParameters().Select(p => new CommandConsoleOption(p)).Where(o => o.IsBrowsable))
                {
                    var usage = string.Join(", ", new[] { option.Name }.Concat(option.Aliases).Select(n => "-" + n));
                    // A positional option shows only its bracketed name, not its aliases.
                    if (option.IsPositional)
                        usage = "[" + option.Name + "]";
                    else if (!option.IsFlag)
                        usage += "=<value>";

                    text.AppendFormat("      {0,-20}{1}", usage, option.Description);
                    text.AppendLine();
                }
            }

            return text.ToString();
        }
    }
}
