/*
 * A WebClient that resolves relative request paths against the configured integration URL, refuses
 * to send when that setting is blank, and gives each request a 30-second timeout.
 */
using System;
using System.Net;
using System.Web;

namespace Privobex.Otter.Web
{
    public sealed class InedoDotComWebClient : WebClient
    {
        public InedoDotComWebClient()
        {
            // The trailing slash keeps the last path segment during resolution: with a base of
            // "/ot", the path "x" resolves to "/ot/x" rather than "/x".
            BaseAddress = VirtualPathUtility.AppendTrailingSlash(OtterConfig.IntegrationUrl);
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            if (string.IsNullOrEmpty(OtterConfig.IntegrationUrl))
                throw new InvalidOperationException("The IntegrationUrl configuration entry is blank; this should be set to http://integration.example/ot");

            var request = base.GetWebRequest(address);
            // WebRequest.Timeout is in milliseconds, so this is 30 seconds.
            request.Timeout = 30000;

            return request;
        }
    }
}
