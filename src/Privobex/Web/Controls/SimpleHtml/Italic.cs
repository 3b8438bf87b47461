/*
 * Renders an i element, passing any constructor content to the base element.
 */
using Privobex.Web.ClientResources;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Italic : Element
    {
        public Italic() : base("i") { }
        public Italic(object content) : base("i", content) { }
        public Italic(params object[] content) : base("i", content) { }
    }
}
