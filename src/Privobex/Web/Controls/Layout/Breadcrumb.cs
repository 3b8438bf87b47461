/*
 * A ul with the breadcrumb class whose items are links. Implementing IEnumerable with Add(name,
 * href) allows collection-initializer syntax such as { { "Home", "/" } }.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    public sealed class Breadcrumb : Ul, IEnumerable
    {
        public Breadcrumb()
        {
            this.AddClass("breadcrumb");
        }

        public Breadcrumb(params Li[] listItems)
            : base(listItems)
        {
            this.AddClass("breadcrumb");
        }
        public Breadcrumb(IEnumerable<Li> listItems)
            : base(listItems)
        {
            this.AddClass("breadcrumb");
        }

        public void Add(string name, string href)
        {
            // Each entry becomes an li wrapping an anchor with the given text and href, appended
            // after the existing items.
            this.Controls.Add(new Li(new A(name) { Href = href }));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Controls.GetEnumerator();
        }
    }
}
