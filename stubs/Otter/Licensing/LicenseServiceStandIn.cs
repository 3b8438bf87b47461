// Stand-in for the licence and activation web service (OtterConfig.ServiceUrls.LicenseActivation /
// LicenseRequest): it listens on loopback and refuses every request (HTTP 403), issuing no key or code.
using System.Net;
using System.Text;

namespace Inedo.Licensing
{
    public sealed class LicenseServiceStandIn : Privobex.LoopbackHttpStandIn
    {
        protected override void Answer(HttpListenerContext context)
        {
            Write(context.Response, 403, "text/plain", Encoding.UTF8.GetBytes("Refused: this service issues no licence keys or activation codes."));
        }
    }
}
