/*
 * Renders a td cell, passing any constructor content to the base element.
 */
using Privobex.Web.ClientResources;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public sealed class Td : Element
    {
        public Td() : base("td") { }
        public Td(params object[] content) : base("td", content) { }
        public Td(object content) : base("td", content) { }
    }
}
