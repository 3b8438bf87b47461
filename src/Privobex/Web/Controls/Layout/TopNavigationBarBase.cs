/*
 * Base for a top navigation bar. Subclasses supply the logo, home, admin and logout URLs, the
 * navigation links, and whether the admin and user buttons are visible. The constructor builds
 * three children from these: a logo link to the home URL, a user-controls div, and a navigation
 * list that wraps each link in an Li.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Privobex.Web.Controls.Layout
{
    public abstract class TopNavigationBarBase : SimpleHtml.Div
    {
        protected abstract string LogoUrl { get; }
        protected abstract string HomeUrl { get; }
        protected abstract string AdminUrl { get; }
        protected abstract string LogOutUrl { get; }
        protected abstract IEnumerable<SimpleHtml.A> GetNavLinks();
        protected abstract bool IsAdminLinkVisible();
        protected abstract bool IsUserLinkVisible();

        /// <summary>
        /// The abstract members are called from this base constructor, before the subclass
        /// constructor body runs. Overrides must not rely on anything the subclass assigns in its
        /// constructor body.
        /// </summary>
        public TopNavigationBarBase()
        {
            this.Class = "content";
            this.IsIdRequired = false;
            foreach (var control in new Control[] {
                new SimpleHtml.A(new SimpleHtml.Img() { Class = "logo", Src = this.LogoUrl })
                {
                    Href = this.HomeUrl,
                },
                new SimpleHtml.Div(
                    new SimpleHtml.A { Href = this.AdminUrl, Class = "button solid grey icon settings", Visible = this.IsAdminLinkVisible() },
                    new SimpleHtml.A { Href = this.LogOutUrl, Class = "button solid grey icon user", Visible = this.IsUserLinkVisible() }
                ) { Class = "user-controls" },
                new SimpleHtml.Ul(
                    new ElementAttribute("class", "navigation"),
                    this.GetNavLinks().Select(a => new SimpleHtml.Li(a))
                )
            })
                this.Controls.Add(control);
        }
    }


}
