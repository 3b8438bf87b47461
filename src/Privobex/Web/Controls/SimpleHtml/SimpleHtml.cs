/*
 * Offers small Element subclasses named after HTML tags, each passing its tag name to Element,
 * plus Attr factory methods that build ElementAttribute values for use as constructor content.
 * When such an attribute is passed as content, Element applies it to the new element instead of
 * adding a child, so new A(Attr.Href(url), "text") gives a link with an href attribute and one
 * text child.
 */
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class A : Element
    {
        public A() : base("a") { }
        public A(object content) : base("a", content) { }
        public A(params object[] content) : base("a", content) { }
        /// <summary>
        /// The text is HTML-encoded on output, since InnerText stores it as an encoded literal.
        /// </summary>
        public A(string href, string text) : base("a") { this.Href = href; this.InnerText = text; }
        /// <summary>
        /// Setting InnerText clears all children and adds one literal, so any content children
        /// added by the base constructor are removed here; attributes from the content stay, since
        /// they were already applied to Attributes.
        /// </summary>
        public A(string href, string text, object content) : base("a", content) { this.Href = href; this.InnerText = text; }
        public A(string href, string text, params object[] content) : base("a", content) { this.Href = href; this.InnerText = text; }

        /// <summary>
        /// Href and Target read and write the shared Attributes collection, so they also see values
        /// set through Attr.Href or Attr.Target in the content.
        /// </summary>
        public string Href
        {
            get { return this.Attributes["href"]; }
            set { this.Attributes["href"] = value; }
        }
        public string Target
        {
            get { return this.Attributes["target"]; }
            set { this.Attributes["target"] = value; }
        }
    }
    /// <summary>
    /// A class of attributes, which are used with the SimpleHtml classes
    /// to provide an easier way to set an attribute for a control.
    /// </summary>
    public static class Attr
    {
        /// <summary>
        /// Each factory only pairs a fixed attribute name with the value; when applied, the value
        /// becomes text through ToString, and null becomes an empty string.
        /// </summary>
        public static ElementAttribute Href(object value)
        {
	        return new ElementAttribute("href", value);
        }
        public static ElementAttribute Src(object value)
        {
	        return new ElementAttribute("src", value);
        }
		public static ElementAttribute Class(object value)
		{
			return new ElementAttribute("class", value);
		}
		public static ElementAttribute Style(object value)
		{
			return new ElementAttribute("style", value);
		}
        public static ElementAttribute Onclick(object value)
        {
            return new ElementAttribute("onclick", value);
        }
        public static ElementAttribute Alt(object value)
        {
            return new ElementAttribute("alt", value);
        }
        public static ElementAttribute Title(object value)
        {
            return new ElementAttribute("title", value);
        }
        public static ElementAttribute Id(object value)
        {
            return new ElementAttribute("id", value);
        }
        public static ElementAttribute Target(object value)
        {
            return new ElementAttribute("target", value);
        }
	}
    /// <summary>
    /// B through H6 add nothing but the tag name; the object and params overloads both pass content
    /// through Element's argument handling.
    /// </summary>
    public class B : Element
    {
        public B() : base("b") { }
        public B(object content) : base("b", content) { }
        public B(params object[] content) : base("b", content) { }
    }
    public class Div : Element
    {
        public Div() : base("div") { }
        public Div(object content) : base("div", content) { }
        public Div(params object[] content) : base("div", content) { }
    }
    public class H1 : Element
    {
        public H1() : base("h1") { }
        public H1(object content) : base("h1", content) { }
        public H1(params object[] content) : base("h1", content) { }
    }
    public class H2 : Element
    {
        public H2() : base("h2") { }
        public H2(object content) : base("h2", content) { }
        public H2(params object[] content) : base("h2", content) { }
    }
    public class H3 : Element
    {
        public H3() : base("h3") { }
        public H3(object content) : base("h3", content) { }
        public H3(params object[] content) : base("h3", content) { }
    }
    public class H4 : Element
    {
        public H4() : base("h4") { }
        public H4(object content) : base("h4", content) { }
        public H4(params object[] content) : base("h4", content) { }
    }
    public class H5 : Element
    {
        public H5() : base("h5") { }
        public H5(object content) : base("h5", content) { }
        public H5(params object[] content) : base("h5", content) { }
    }
    public class H6 : Element
    {
        public H6() : base("h6") { }
        public H6(object content) : base("h6", content) { }
        public H6(params object[] content) : base("h6", content) { }
    }
}
