// Replaces the PowerShell remoting client (Privobex.Agents.PowerShell: PowerShellAgentClient,
// PowerShellConnectionInfo). WinRM is not available here: the stand-in reaches only this machine
// and serves its files, processes, methods and jobs in this process.
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.Agents.PowerShell
{
    public sealed class PowerShellConnectionInfo
    {
        private PowerShellConnectionInfo(Uri endpoint, string userName, SecureString password, string tempPath, TimeSpan timeout)
        {
            this.Endpoint = endpoint;
            this.UserName = userName;
            this.Password = password;
            this.TempPath = tempPath;
            this.Timeout = timeout;
        }

        public Uri Endpoint { get; }
        public string EndpointUrl => this.Endpoint.ToString();
        public string UserName { get; }
        public SecureString Password { get; }
        public string TempPath { get; }
        public TimeSpan Timeout { get; }

        public static PowerShellConnectionInfo Create(Uri url, string userName, SecureString password, string tempPath, TimeSpan timeout)
            => new PowerShellConnectionInfo(url ?? throw new ArgumentNullException(nameof(url)), userName, password, tempPath, timeout);
        public static PowerShellConnectionInfo Create(string serverName, string userName, SecureString password, string tempPath, TimeSpan timeout)
        {
            if (string.IsNullOrEmpty(serverName))
                throw new ArgumentNullException(nameof(serverName));
            return new PowerShellConnectionInfo(new Uri("http://" + serverName + ":5985/wsman"), userName, password, tempPath, timeout);
        }
    }

    public sealed class PowerShellAgentClient : IRemoteProcessExecuter, IDisposable
    {
        private readonly PowerShellConnectionInfo info;

        private PowerShellAgentClient(PowerShellConnectionInfo info) => this.info = info;

        public static PowerShellAgentClient Connect(PowerShellConnectionInfo info)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            var host = info.Endpoint.Host;
            bool local = string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)
                || (IPAddress.TryParse(host.Trim('[', ']'), out var address) && IPAddress.IsLoopback(address));
            if (!local)
                throw new NotSupportedException($"PowerShell remoting (WinRM) is not available on this host; {host} cannot be reached.");

            return new PowerShellAgentClient(info);
        }
        public static Task<PowerShellAgentClient> ConnectAsync(PowerShellConnectionInfo info) => Task.FromResult(Connect(info));

        public IFileOperationsExecuter GetFileOps() => new LocalFileOperationsExecuter();
        public PowerShellRemoteService GetRemoteService() => new PowerShellRemoteService();
        public IRemoteProcess CreateProcess(RemoteProcessStartInfo startInfo) => new LocalProcess(startInfo);
        public Task<string> GetEnvironmentVariableValueAsync(string name) => Task.FromResult(Environment.GetEnvironmentVariable(name));
        public void Dispose()
        {
        }

        public sealed class PowerShellRemoteService : IRemoteMethodExecuter, IRemoteJobExecuter
        {
            public Task<object> InvokeMethodAsync(MethodBase method, object instance, object[] parameters)
            {
                try
                {
                    return Task.FromResult(method.Invoke(instance, parameters));
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    return Task.FromException<object>(ex.InnerException);
                }
            }
            public Task<object> ExecuteJobAsync(RemoteJob job, CancellationToken cancellationToken) => job.ExecuteAsync(cancellationToken);
        }
    }
}
