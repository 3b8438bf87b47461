// Shared base of the stand-ins for outside HTTP services (extension feed, licence service): an
// HttpListener on a free loopback port that answers each request in turn.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Privobex
{
    public abstract class LoopbackHttpStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        protected LoopbackHttpStandIn()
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

        /// <summary>Answers one request and closes its response.</summary>
        protected abstract void Answer(HttpListenerContext context);

        /// <summary>Sends the whole answer and closes the response.</summary>
        protected static void Write(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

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

                this.Answer(context);
            }
        }
    }
}
