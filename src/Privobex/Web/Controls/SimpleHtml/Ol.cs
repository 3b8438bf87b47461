/*
 * Renders an ol element. Calls with only Li arguments bind to the more specific Li overloads,
 * while other content goes through the object overloads.
 */
using Privobex.Web.ClientResources;
using System.Collections.Generic;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Ol : Element
    {
        public Ol() : base("ol") { }
        public Ol(params object[] content) : base("ol", content) { }
        public Ol(object content) : base("ol", content) { }
        public Ol(IEnumerable<Li> listItems) : base("ol", listItems) { }
        public Ol(params Li[] listItems) : this((IEnumerable<Li>)listItems) { }
    }
}
