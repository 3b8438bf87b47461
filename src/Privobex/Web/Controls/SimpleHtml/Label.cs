/*
 * Renders a label element. For reads and writes its for attribute, which ties it to a control's
 * id.
 */
using Privobex.Web.ClientResources;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public sealed class Label : Element
    {
        public Label() : base("label") { }
        public Label(params object[] content) : base("label", content) { }
        public Label(object content) : base("label", content) { }

        public string For
        {
            get { return this.Attributes["for"]; }
            set { this.Attributes["for"] = value; }
        }
    }
}
