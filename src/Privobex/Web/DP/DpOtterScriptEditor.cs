/*
 * Renders a "dp-otterscripteditor" element with a read-only flag and a text binding in its params
 * attribute.
 */
using System.Collections.Generic;
using System.Web;
using Privobex.Web.ClientResources;

namespace Privobex.Web.DP
{
    public sealed class DpOtterScriptEditor : DpComponent
    {
        public DpOtterScriptEditor() : base("dp-otterscripteditor") { }
        public bool ReadOnly { get; set; }
        public KoBindingExpression Text { get; set; }

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            host.IncludeClientResource(ValdeTorCR.dp_otterscripteditor);
        }
        /// <summary>
        /// ReadOnly is formatted by KoBindingExpression.Format. Text goes through the binding
        /// expression's explicit string cast, so the expression itself is written rather than a
        /// formatted value.
        /// </summary>
        protected override Dictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                { "ReadOnly", KoBindingExpression.Format(this.ReadOnly) },
                { "Text", (string)this.Text}
            };
        }
    }
}
