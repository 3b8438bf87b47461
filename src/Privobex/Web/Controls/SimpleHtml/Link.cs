/*
 * Renders a link element, exposing rel, href, type and media as properties backed by attributes.
 * Its content members are hidden and it refuses children.
 */
using Privobex.Web.ClientResources;
using System;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Link : Element
    {
        public Link() : base("link") { }
        public string Rel
        {
            get { return this.Attributes["rel"]; }
            set { this.Attributes["rel"] = value; }
        }
        public string Href
        {
            get { return this.Attributes["href"]; }
            set { this.Attributes["href"] = value; }
        }
        public string Type
        {
            get { return this.Attributes["type"]; }
            set { this.Attributes["type"] = value; }
        }
        public string Media
        {
            get { return this.Attributes["media"]; }
            set { this.Attributes["media"] = value; }
        }

        /// <summary>
        /// Error-level Obsolete turns use through a Link-typed reference into a compile error;
        /// base-typed references still reach these members.
        /// </summary>
        [Obsolete("Not used on img", true)]
        public new string InnerText { get { return base.InnerText; } }
        [Obsolete("Not used on img", true)]
        public new string InnerHtml { get { return base.InnerHtml; } }
        [Obsolete("Not used on img", true)]
        public new System.Web.UI.ControlCollection Controls { get { return base.Controls; } }

        /// <summary>
        /// An EmptyControlCollection makes adding any child throw at run time.
        /// </summary>
        protected sealed override ControlCollection CreateControlCollection()
        {
            return new EmptyControlCollection(this);
        }
    }
}
