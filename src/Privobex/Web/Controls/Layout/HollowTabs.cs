/*
 * A ul of Tab items with the classes "tabs hollow". IEnumerable plus Add(text, href, current)
 * allows collection-initializer syntax.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    public sealed class HollowTabs : Ul, IEnumerable
    {
        public HollowTabs()
        {
            // Assigning Class replaces whatever class value the element had rather than adding to
            // it.
            this.Class = "tabs hollow";
        }
        public HollowTabs(IEnumerable<Tab> tabs)
            : base(tabs)
        {
            this.Class = "tabs hollow";
        }
        public HollowTabs(params Tab[] tabs)
            : base(tabs)
        {
            this.Class = "tabs hollow";
        }

        public void Add(string text, string href, bool current = false)
        {
            // Appends one Tab after any tabs passed to the constructor.
            this.Controls.Add(new Tab(text, href, current));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Controls.GetEnumerator();
        }
    }
}
