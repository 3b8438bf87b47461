/*
 * Renders a pre element, passing constructor content to the base element.
 */
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Pre : Element
    {
        public Pre() : base("pre") { }
        public Pre(object content) : base("pre", content) { }
        public Pre(params object[] content) : base("pre", content) { }
    }
}
