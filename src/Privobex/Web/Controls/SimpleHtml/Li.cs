/*
 * Renders an li item, passing any constructor content to the base element.
 */
using Privobex.Web.ClientResources;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Li : Element
    {
        public Li() : base("li") { }
        public Li(object content) : base("li", content) { }
        public Li(params object[] content) : base("li", content) { }
    }
}
