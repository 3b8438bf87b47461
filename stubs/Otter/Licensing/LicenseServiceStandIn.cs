// Stand-in for the licence and activation web service (OtterConfig.ServiceUrls.LicenseActivation /
// LicenseRequest): it listens on loopback and refuses every request (HTTP 403), issuing no key or code.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Inedo.Licensing
{
    public sealed class LicenseServiceStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LicenseServiceStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            this.Url = $"http://127.0.0.1:{port}/";
            this.listener.Prefixes.Add(this.Url);
            this.listener.Start();
            Task.Run(this.ServeAsync);
        }

        public string Url { get; }

        public void Dispose() => this.listener.Close();

        private async Task ServeAsync()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await this.listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!this.listener.IsListening)
                {
                    return;
                }

                var body = Encoding.UTF8.GetBytes("Refused: this service issues no licence keys or activation codes.");
                context.Response.StatusCode = 403;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
