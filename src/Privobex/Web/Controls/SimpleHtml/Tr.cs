/*
 * Renders a tr row, passing any constructor content to the base element.
 */
using Privobex.Web.ClientResources;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public sealed class Tr : Element
    {
        public Tr() : base("tr") { }
        public Tr(params object[] content) : base("tr", content) { }
        public Tr(object content) : base("tr", content) { }
    }
}
