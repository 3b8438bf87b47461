/*
 * Console entry point for the agent service. Main hands this class and the arguments to
 * ConsoleApplication, and the methods marked ConsoleCommand are the commands. install registers a
 * Windows service whose command line calls run with -s, so the service manager starts the agent
 * through the same run command.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using Privobex.Consolation;
using Privobex.WindowsServices;

namespace Privobex.Agents.Service
{
    public static class Program
    {
        [ConsoleCommand]
        [Description("Runs the agent service interactively.")]
        public static void run([ConsoleAlias("s"), Browsable(false)] bool runAsService = false)
        {
            // The flag comes from the service command line built in install; without it the agent
            // runs in the console until stopped.
            if (runAsService)
            {
                ServiceBase.Run(AgentService.Instance.GetWindowsService());
                return;
            }

            var cancelHandler = new ConsoleCancelEventHandler((s, e) =>
            {
                // Cancelling the event keeps Ctrl+C from ending the process; the agent is stopped
                // instead, and the wait below ends when the service task finishes.
                e.Cancel = true;
                AgentService.Instance.Stop();
            });

            AgentService.Instance.Start();
            
            Console.CancelKeyPress += cancelHandler;
            try
            {
                AgentService.Instance.Task.Wait();
            }
            finally
            {
                // Removes the handler whether the wait returns or throws.
                Console.CancelKeyPress -= cancelHandler;
            }
        }

        [ConsoleCommand]
        [Description("Installs the agent service as a Windows service.")]
        public static void install(
            [Description("The user name of the service account.")]string user = null,
            [Description("The password of the service account.")]string password = null
        )
        {
            // An existing service of the same name is deleted first, so install also reinstalls.
            using (var s = WindowsService.GetService(AgentService.Instance.Name))
            {
                if (s != null)
                {
                    Console.WriteLine("Service {0} already exists; attempting to uninstall...", AgentService.Instance.Name);
                    s.Delete();

                    Console.WriteLine("Service removed.");
                }
            }

            // The assembly path is quoted so a path with spaces stays one argument.
            string runCommand = string.Format("\"{0}\" run -s", typeof(Program).Assembly.Location);
            
            Console.WriteLine("Attempting to create service {0}...", AgentService.Instance.Name);
            // user and password may be null; they are passed to CreateService as given.
            using (var service = WindowsService.CreateService(AgentService.Instance.Name, AgentService.Instance.FriendlyName, runCommand, user, password))
            {
                service.Description = AgentService.Instance.Description;
                Console.WriteLine("Service installed.");
            }
        }

        [ConsoleCommand]
        [Description("Uninstalls the agent Windows service.")]
        public static void uninstall()
        {
            using (var s = WindowsService.GetService(AgentService.Instance.Name))
            {
                if (s != null)
                {
                    Console.WriteLine("Uninstalling service {0}...", AgentService.Instance.Name);
                    s.Delete();

                    Console.WriteLine("Service removed.");
                }
                else
                {
                    Console.WriteLine("Service {0} is not installed.", AgentService.Instance.Name);
                }
            }
        }

        public static int Main(string[] args)
        {
            return ConsoleApplication.Run(typeof(Program), args);
        }
    }
}
