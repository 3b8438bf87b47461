/*
 * Renders a "dp-statusimg" element whose status and size go into its params attribute. Status
 * defaults to Success and size to 14.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using Privobex.Web.ClientResources;

namespace Privobex.Web.DP
{
    public sealed class DpStatusImg : DpComponent
    {
        public DpStatusImg() : base("dp-statusimg") { }

        public KoBindingExpression<DpStatusType> Status { get; set; } = DpStatusType.Success;
        public Unit Size { get; set; } = 14;

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            host.IncludeClientResource(ValdeTorCR.dp_statusimg);
        }
        /// <summary>
        /// Status is written through ToString on the binding expression and Size through
        /// KoBindingExpression.Format, so the two values are formatted in different ways.
        /// </summary>
        protected override Dictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                { "Status", this.Status.ToString() },
                { "Size", KoBindingExpression.Format(this.Size) },
            };
        }
    }
}
