using System;
using System.ComponentModel;
using System.Threading;
using Inedo.Diagnostics;
using Privobex.Consolation;
using Privobex.Otter.ClusterManagement;
using Privobex.Otter.Data;
using Privobex.Otter.Diagnostics;
using Privobex.Otter.Execution;

namespace Privobex.Otter.Service
{
    public static class Program
    {
        [ConsoleCommand]
        [Description("Runs the Otter service interactively.")]
        public static int run()
        {
            // On the log first: the settings' own warnings (such as a missing encryption key) are
            // written once the connection string is read.
            Logger.AddMessenger(new DatabaseMessenger());
            SharedConfig.Initialize();
            if (string.IsNullOrWhiteSpace(SharedConfig.ConnectionString))
            {
                Console.Error.WriteLine("No database connection string: set OTTER_SQL_CONNECTION_STRING or OTTER_SQL_CONNECTION_STRING_FILE, or the ConnectionString of the shared config file.");
                // A non-zero exit code reports the missing connection string to the caller.
                return 1;
            }

            OtterSdkConfig.Initialize();
            ClusterNodeConfiguration.InitializeCurrent();
            // The call blocks on the async lookup because the console command is synchronous.
            var clusterNodeId = ClusterNodeConfiguration.GetOrUpdateId(Domains.ClusterNodeTypes.Service).AsTask().GetAwaiter().GetResult();

            using (var stop = new CancellationTokenSource())
            {
                var cancelHandler = new ConsoleCancelEventHandler((s, e) =>
                {
                    // Cancelling the event keeps the process alive, so the dispatcher can stop and
                    // run returns 0.
                    e.Cancel = true;
                    stop.Cancel();
                });

                Console.CancelKeyPress += cancelHandler;
                try
                {
                    Console.WriteLine("Otter service started; Ctrl+C stops it.");
                    new ExecutionDispatcher(clusterNodeId).RunAsync(stop.Token).GetAwaiter().GetResult();
                }
                finally
                {
                    // The handler is detached before the token source is disposed, so a late
                    // Ctrl+C cannot cancel a disposed source.
                    Console.CancelKeyPress -= cancelHandler;
                }
            }

            return 0;
        }

        public static int Main(string[] args)
        {
            return ConsoleApplication.Run(typeof(Program), args);
        }
    }
}
