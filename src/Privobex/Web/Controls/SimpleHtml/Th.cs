/*
 * Renders a th cell, passing any constructor content to the base element.
 */
using Privobex.Web.ClientResources;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public sealed class Th : Element
    {
        public Th() : base("th") { }
        public Th(params object[] content) : base("th", content) { }
        public Th(object content) : base("th", content) { }
    }
}
