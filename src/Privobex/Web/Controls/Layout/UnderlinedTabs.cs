using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    /// <summary>
    /// A highly-styled tab control.
    /// </summary>
    public sealed class UnderlinedTabs : Ul, IEnumerable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnderlinedTabs"/> class.
        /// </summary>
        public UnderlinedTabs()
        {
            // The "tabs underlined" class pair is set in every constructor; the style sheet keys
            // on both classes.
            this.Class = "tabs underlined";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnderlinedTabs"/> class.
        /// </summary>
        /// <param name="tabs">The tabs.</param>
        public UnderlinedTabs(IEnumerable<Tab> tabs)
            : base(tabs)
        {
            this.Class = "tabs underlined";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnderlinedTabs"/> class.
        /// </summary>
        /// <param name="tabs">The tabs.</param>
        public UnderlinedTabs(params Tab[] tabs)
            : base(tabs)
        {
            this.Class = "tabs underlined";
        }

        /// <summary>
        /// Adds the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="href">The href.</param>
        /// <param name="current">if set to <c>true</c> [current].</param>
        public void Add(string text, string href, bool current = false)
        {
            // Lets collection-initializer syntax work, for example new UnderlinedTabs { { "Home",
            // "/", true } }. Each entry becomes a Tab child.
            this.Controls.Add(new Tab(text, href, current));
        }

        /// <summary>
        /// The explicit IEnumerable exists so the collection initializer compiles. It enumerates
        /// every child control, not only Tab instances.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Controls.GetEnumerator();
        }
    }
}
