/*
 * A ul of Tab items with the classes "tabs solid". Add and the IEnumerable implementation allow
 * collection-initializer syntax.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    public sealed class SolidTabs : Ul, IEnumerable
    {
        public SolidTabs()
        {
            // Class is assigned, not appended.
            this.Class = "tabs solid";
        }
        public SolidTabs(IEnumerable<Tab> tabs)
            : base(tabs)
        {
            // Runs after base(tabs), so it replaces any class set during base construction.
            this.Class = "tabs solid";
        }
        public SolidTabs(params Tab[] tabs)
            : base(tabs)
        {
            this.Class = "tabs solid";
        }

        /// <summary>
        /// Appends one Tab after any tabs passed to the constructor.
        /// </summary>
        public void Add(string text, string href, bool current = false)
        {
            this.Controls.Add(new Tab(text, href, current));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Controls.GetEnumerator();
        }
    }
}
