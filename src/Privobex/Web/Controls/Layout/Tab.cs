using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    /// <summary>
    /// Defines an individual tab, used with the <see cref="UnderlinedTabs"/> control.
    /// </summary>
    public sealed class Tab : Li
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Tab"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="href">The href.</param>
        /// <param name="current">if set to <c>true</c> [current].</param>
        public Tab(string text, string href, bool current = false)
            : base(new A(text) { Href = href })
        {
            // Only the current tab gets a class; other tabs render with whatever class the Li base
            // sets. The "current-tab" name must match the underline style sheet.
            if (current) this.Class = "current-tab";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tab"/> class.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="current">if set to <c>true</c> [current].</param>
        public Tab(A a, bool current = false)
            : base(a)
        {
            // Same rule as the text/href constructor; the caller's A is wrapped as given, so its
            // own Href and class stay as set.
            if (current) this.Class = "current-tab";
        }
    }
}
