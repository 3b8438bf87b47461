/*
 * Renders a p element, passing any constructor content to the base element.
 */
using Privobex.Web.ClientResources;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class P : Element
    {
        public P() : base("p") { }
        public P(object content) : base("p", content) { }
        public P(params object[] content) : base("p", content) { }
    }
}
