using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;

namespace Privobex.WindowsServices
{
    /// <summary>
    /// A service registered with the service manager: on Windows the service control manager
    /// (through sc.exe); elsewhere the stand-in <see cref="ServiceManagerStandIn"/>.
    /// </summary>
    public sealed class WindowsService : IDisposable
    {
        private string description;

        /// <summary>
        /// Instances are made only by GetService and CreateService, and only for a name the service
        /// manager accepted.
        /// </summary>
        private WindowsService(string name)
        {
            this.Name = name;
        }

        public string Name { get; }

        public string Description
        {
            // Returns only what was set through this instance. It is not read back from the
            // service manager, so a fresh instance returns null.
            get => this.description;
            set
            {
                // The service manager is updated first. RunServiceControl throws on a nonzero
                // exit, so the cached value changes only after a successful update.
                if (PrivobexLib.IsLinux)
                    ServiceManagerStandIn.SetDescription(this.Name, value);
                else
                    RunServiceControl("description", Quote(this.Name), Quote(value ?? string.Empty));

                this.description = value;
            }
        }

        /// <summary>
        /// Returns the service with this name, or null if there is none.
        /// </summary>
        public static WindowsService GetService(string name)
        {
            // On Windows the name matches regardless of case.
            bool exists = PrivobexLib.IsLinux
                ? ServiceManagerStandIn.Exists(name)
                : ServiceController.GetServices().Any(s => string.Equals(s.ServiceName, name, StringComparison.OrdinalIgnoreCase));

            return exists ? new WindowsService(name) : null;
        }

        /// <summary>
        /// Registers an automatically started service that runs <paramref name="command"/> as
        /// <paramref name="userName"/> (null: the local system account).
        /// </summary>
        public static WindowsService CreateService(string name, string displayName, string command, string userName, string password)
        {
            if (PrivobexLib.IsLinux)
            {
                ServiceManagerStandIn.Create(name, displayName, command, userName);
            }
            else
            {
                // sc.exe takes each option name with its trailing '=' and the value as the next
                // argument.
                var args = new[] { "create", Quote(name), "binPath=", Quote(command), "DisplayName=", Quote(displayName), "start=", "auto" };
                // Without a user name no obj= is passed, so the service runs as the local system
                // account.
                if (!string.IsNullOrEmpty(userName))
                    args = args.Concat(new[] { "obj=", Quote(userName), "password=", Quote(password ?? string.Empty) }).ToArray();

                RunServiceControl(args);
            }

            return new WindowsService(name);
        }

        public void Delete()
        {
            if (PrivobexLib.IsLinux)
                ServiceManagerStandIn.Delete(this.Name);
            else
                RunServiceControl("delete", Quote(this.Name));
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Wraps in double quotes and backslash-escapes embedded quotes; for example, a"b becomes
        /// "a\"b".
        /// </summary>
        private static string Quote(string value) => "\"" + value.Replace("\"", "\\\"") + "\"";

        private static void RunServiceControl(params string[] args)
        {
            var startInfo = new ProcessStartInfo("sc.exe", string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            using (var process = Process.Start(startInfo))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // sc.exe while this waits.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("sc.exe " + args[0] + " failed (" + process.ExitCode + "): " + output.Trim());
            }
        }
    }
}
