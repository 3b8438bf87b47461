/*
 * Renders a table element, passing any constructor content to the base element.
 */
using Privobex.Web.ClientResources;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Table : Element
    {
        public Table() : base("table") { }
        public Table(params object[] content) : base("table", content) { }
        public Table(object content) : base("table", content) { }
    }
}
