/*
 * Renders a ul element. Calls with only Li arguments bind to the more specific Li overloads, while
 * other content goes through the object overloads.
 */
using Privobex.Web.ClientResources;
using System.Collections.Generic;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Ul : Element
    {
        public Ul() : base("ul") { }
        public Ul(params object[] content) : base("ul", content) { }
        public Ul(object content) : base("ul", content) { }
        public Ul(IEnumerable<Li> listItems) : base("ul", listItems) { }
        public Ul(params Li[] listItems) : this((IEnumerable<Li>)listItems) { }
    }
}
