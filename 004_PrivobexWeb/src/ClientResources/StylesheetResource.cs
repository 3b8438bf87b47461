using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// Holds a stylesheet file; renders a link tag with its path resolved by the manager.
    /// </summary>
    public sealed class StylesheetResource : ClientFileResource
    {
        public StylesheetResource()
        {
        }
        public StylesheetResource(string resourcePath, params IClientResource[] dependencies)
        {
            this.ResourcePath = resourcePath;
            // A null dependency array is treated as no dependencies.
            foreach (var dependency in dependencies ?? new IClientResource[0])
                this.Dependencies.Add(dependency);
        }

        protected override void Render(HtmlTextWriter writer, IClientResourceManager resourceManager)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/css");
            writer.AddAttribute(HtmlTextWriterAttribute.Rel, "stylesheet");
            writer.AddAttribute(HtmlTextWriterAttribute.Href, resourceManager.ResolveResourcePath(this.ResourcePath));
            writer.RenderBeginTag(HtmlTextWriterTag.Link);
            writer.RenderEndTag();
        }
    }
}
