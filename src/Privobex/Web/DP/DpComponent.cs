/*
 * Renders a named element whose "params" attribute holds name/value pairs supplied by each
 * subclass. The pairs are written as "Key: Value" and separated by ", ". Each subclass also
 * registers the client resources its element needs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;

namespace Privobex.Web.DP
{
    public abstract class DpComponent : Element
    {
        public DpComponent(string componentName) : base(componentName)
        {
        }
        public DpComponent(string componentName, params object[] content) : base(componentName, content)
        {
        }
        public DpComponent(string componentName, object content) : base(componentName, content)
        {
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The values are written exactly as the subclass formatted them. For example, entries
            // {"A","1"} and {"B","x"} give params "A: 1, B: x".
            writer.AddAttribute("params", string.Join(", ", this.GetParameters().Select(kvp => string.Format("{0}: {1}", kvp.Key, kvp.Value))));
            base.AddAttributesToRender(writer);
        }

        protected abstract override void AddRequiredClientResources(IClientResourceHost host);
        protected abstract Dictionary<string, string> GetParameters();
    }
}
