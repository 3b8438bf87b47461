/*
 * Renders a span element, passing any constructor content to the base element.
 */
using Privobex.Web.ClientResources;
using System;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Span : Element
    {
        public Span() : base("span") { }
        public Span(object content) : base("span", content) { }
        public Span(params object[] content) : base("span", content) { }
    }
}
