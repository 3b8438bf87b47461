/*
 * Renders a tbody element, passing any constructor content to the base element.
 */
using Privobex.Web.ClientResources;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Tbody : Element
    {
        public Tbody() : base("tbody") { }
        public Tbody(params object[] content) : base("tbody", content) { }
        public Tbody(object content) : base("tbody", content) { }
    }
}
