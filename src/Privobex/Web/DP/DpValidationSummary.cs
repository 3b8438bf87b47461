/*
 * A DP validation summary component that registers its client script and passes no parameters to
 * the client.
 */
using System.Collections.Generic;
using Privobex.Web.ClientResources;

namespace Privobex.Web.DP
{
    public sealed class DpValidationSummary : DpComponent
    {
        public DpValidationSummary()
            : base("dp-validationsummary")
        {
        }

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            host.IncludeClientResource(ValdeTorCR.dp_validationsummary);
        }

        protected override Dictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>();
        }
    }
}
