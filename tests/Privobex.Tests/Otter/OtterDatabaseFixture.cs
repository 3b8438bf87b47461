using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Privobex.Otter;
using Xunit;

namespace Privobex.Tests.Otter
{
    /// <summary>
    /// A throwaway MariaDB server (Debian mariadb-server) in a temp folder, on a free loopback
    /// port, holding a database made by src/Privobex/Otter/sql/create-database.sh. The product's
    /// code reaches it through OTTER_SQL_CONNECTION_STRING and SharedConfig.
    /// </summary>
    public sealed class OtterDatabaseFixture : IDisposable
    {
        private const string Database = "otter";
        /// <summary>
        /// A fresh folder per fixture keeps the data directory and socket apart from any other run.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "otter-mariadb-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;

        public OtterDatabaseFixture()
        {
            var data = Path.Combine(this.folder, "data");
            var socket = Path.Combine(this.folder, "mariadb.sock");
            var tmp = Path.Combine(this.folder, "tmp");
            Directory.CreateDirectory(tmp);
            // --no-defaults ignores system option files. Normal root authentication lets the
            // client log in as root over the socket.
            TestHost.Run("mariadb-install-db", $"--no-defaults --datadir={data} --tmpdir={tmp} --user=root --auth-root-authentication-method=normal --skip-test-db");

            int port = TestHost.FreePort();
            // The usual install path is tried first, then whatever mariadbd is on PATH.
            this.server = Process.Start(new ProcessStartInfo(File.Exists("/usr/sbin/mariadbd") ? "/usr/sbin/mariadbd" : "mariadbd", $"--no-defaults --datadir={data} --tmpdir={tmp} --socket={socket} --port={port} --bind-address=127.0.0.1 --skip-name-resolve --user=root --pid-file={this.folder}/mariadb.pid --log-error={this.folder}/error.log")
            {
                UseShellExecute = false
            });

            var client = $"--no-defaults --socket={socket} --user=root";
            // Polls up to about 30 seconds (300 × 100 ms). It stops early, with the error log, if
            // the server exits.
            for (int i = 0; ; i++)
            {
                if (TestHost.Run("mariadb", client + " -e \"SELECT 1\"", check: false) == 0)
                    break;
                if (i > 300 || this.server.HasExited)
                    throw new InvalidOperationException("MariaDB did not start: " + File.ReadAllText(Path.Combine(this.folder, "error.log")));
                Thread.Sleep(100);
            }

            // The schema is created as root over the socket, before the application user exists.
            TestHost.Run("sh", $"{TestHost.FindAbove(Path.Combine("src", "Privobex", "Otter", "sql", "create-database.sh"))} {Database} {client}");
            var password = Guid.NewGuid().ToString("N");
            TestHost.Run("mariadb", client + $" -e \"CREATE USER 'otter'@'127.0.0.1' IDENTIFIED BY '{password}'; GRANT ALL ON {Database}.* TO 'otter'@'127.0.0.1';\"");

            this.ConnectionString = $"Server=127.0.0.1;Port={port};Database={Database};User ID=otter;Password={password}";
            // This must be set before Initialize, which reads it.
            Environment.SetEnvironmentVariable("OTTER_SQL_CONNECTION_STRING", this.ConnectionString);
            SharedConfig.Initialize();
            // SharedConfig reads its sources once per process; a run that initialized it before
            // this fixture still gets this database.
            if (SharedConfig.ConnectionString != this.ConnectionString)
                typeof(SharedConfig).GetProperty(nameof(SharedConfig.ConnectionString)).SetValue(null, this.ConnectionString);
        }

        public string ConnectionString { get; }

        public void Dispose()
        {
            try
            {
                if (!this.server.HasExited)
                {
                    // Waits up to 10 seconds. The folder delete below ignores IOException if files
                    // are still held.
                    this.server.Kill();
                    this.server.WaitForExit(10000);
                }
            }
            finally
            {
                this.server.Dispose();
                try { Directory.Delete(this.folder, true); } catch (IOException) { }
            }
        }
    }

    /// <summary>
    /// Every class in this collection shares one fixture and server, and xUnit runs them one after
    /// another.
    /// </summary>
    [CollectionDefinition(Name)]
    public sealed class OtterDatabaseCollection : ICollectionFixture<OtterDatabaseFixture>
    {
        public const string Name = "Otter database";
    }
}
