/*
 * Renders an img element whose src and alt are stored in its attribute collection. Alt defaults to
 * an empty string unless a value is given.
 */
using System;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Img : Element
    {
        public Img() : base("img")
        {
            this.Alt = string.Empty;
        }
        public Img(string src) : base("img")
        {
            this.Src = src;
            this.Alt = string.Empty;
        }
        public Img(string src, string alt) : base("img")
        {
            this.Src = src;
            this.Alt = alt;
        }

        public string Src
        {
            get { return this.Attributes["src"]; }
            set { this.Attributes["src"] = value; }
        }
        public string Alt
        {
            get { return this.Attributes["alt"]; }
            set { this.Attributes["alt"] = value; }
        }

        /// <summary>
        /// Error-level Obsolete makes these fail to compile through an Img-typed reference; a
        /// base-typed reference still reaches them.
        /// </summary>
        [Obsolete("Not used on img", true)]
        public new string InnerText { get { return base.InnerText; } }
        [Obsolete("Not used on img", true)]
        public new string InnerHtml { get { return base.InnerHtml; } }
        [Obsolete("Not used on img", true)]
        public new ControlCollection Controls { get { return base.Controls; } }

        /// <summary>
        /// An EmptyControlCollection makes adding a child throw at run time.
        /// </summary>
        protected sealed override ControlCollection CreateControlCollection()
        {
            return new EmptyControlCollection(this);
        }
    }
}
