using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Privobex.Tests
{
    /// <summary>
    /// What the fixtures share: free loopback ports, unique names, the repository's files and the
    /// machine's programs.
    /// </summary>
    internal static class TestHost
    {
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try { return ((IPEndPoint)listener.LocalEndpoint).Port; }
            finally { listener.Stop(); }
        }

        /// <summary>The name with a random suffix: test runs may share one database or machine.</summary>
        public static string Unique(string name) => name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>The file or folder at <paramref name="relativePath"/> in the first folder above the test assembly that has it.</summary>
        public static string FindAbove(string relativePath)
        {
            var start = Path.GetDirectoryName(typeof(TestHost).Assembly.Location);
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                var path = Path.Combine(dir.FullName, relativePath);
                if (File.Exists(path) || Directory.Exists(path))
                    return path;
            }
            throw new FileNotFoundException(relativePath + " not found above " + start);
        }

        /// <summary>Runs a program to its end; with <paramref name="check"/>, an exit code other than 0 throws.</summary>
        public static int Run(string fileName, string arguments, bool check = true, string input = null)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                RedirectStandardInput = input != null,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(startInfo))
            {
                if (input != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(input);
                    process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                    process.StandardInput.Close();
                }
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (check && process.ExitCode != 0)
                    throw new InvalidOperationException($"{fileName} {arguments}: exit code {process.ExitCode}: {error}{output.Result}");
                return process.ExitCode;
            }
        }

        /// <summary>Waits until the server accepts connections on the loopback port.</summary>
        public static void WaitForPort(int port, Process server, Func<string> log)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException) when (i < 100 && !server.HasExited)
                {
                    Thread.Sleep(100);
                }
                catch (SocketException ex)
                {
                    throw new InvalidOperationException($"{server.StartInfo.FileName} did not start on port {port}: {log()}", ex);
                }
            }
        }
    }
}
