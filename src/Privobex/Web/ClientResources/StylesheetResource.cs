/*
 * Represents a stylesheet resource, made from a site path or an assembly plus a relative path,
 * that renders as a link element pointing at the resolved resource URL.
 */
using System.Reflection;
using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    public sealed class StylesheetResource : ClientResource
    {
        public StylesheetResource()
        {
        }
        public StylesheetResource(string resourcePath, params IClientResource[] dependencies)
        {
            this.ResourcePath = resourcePath;
            // A null params array counts as no dependencies, but null elements are kept and make
            // the manager throw when including.
            foreach (var dependency in dependencies ?? new IClientResource[0])
                this.Dependencies.Add(dependency);
        }

        public StylesheetResource(Assembly embeddedIn, string relativePath, params IClientResource[] dependencies)
            : base(embeddedIn, relativePath, dependencies)
        {
        }

        protected override void WriteHtml(HtmlTextWriter writer, ClientResourceManager resourceManager)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/css");
            writer.AddAttribute(HtmlTextWriterAttribute.Rel, "stylesheet");
            writer.AddAttribute(HtmlTextWriterAttribute.Href, resourceManager.ResolveResourcePath(this.ResourceUrl));
            // Attributes added above attach to this begin tag; a link has no content, so the end
            // tag follows at once.
            writer.RenderBeginTag(HtmlTextWriterTag.Link);
            writer.RenderEndTag();
        }
    }
}
