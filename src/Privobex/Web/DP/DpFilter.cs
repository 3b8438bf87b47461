/*
 * Renders a "dp-filter" element and passes its query key list and URL flag as formatted binding
 * values. QueryKeys starts empty and has no setter, so callers add keys to the existing list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;

namespace Privobex.Web.DP
{
    public sealed class DpFilter : DpComponent
    {
        public List<string> QueryKeys { get; } = new List<string>();

        public DpFilter(params object[] content) : base("dp-filter", content) { }
        public DpFilter(object content) : base("dp-filter", content) { }

        public bool AlwaysSetUrl { get; set; }

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            host.IncludeClientResource(ValdeTorCR.dp_filter);
        }

        /// <summary>
        /// Both values go through KoBindingExpression.Format, so the list and the boolean reach the
        /// params attribute in that helper's format.
        /// </summary>
        protected override Dictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                {"QueryKeys", KoBindingExpression.Format(this.QueryKeys)},
                {"AlwaysSetUrl", KoBindingExpression.Format(this.AlwaysSetUrl)}
            };
        }
    }
}
