using System.Reflection;
using System.Web;
using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// Represents a Javascript resource
    /// </summary>
    public sealed class JavaScriptResource : ClientResource
    {
        /// <summary>
        /// Creates a new JavaScriptResource instance
        /// </summary>
        public JavaScriptResource()
        {
        }
        /// <summary>
        /// Creates a new JavaScriptResource instance
        /// </summary>
        /// <param name="resourcePath">Path to the resource.</param>
        /// <param name="dependencies">Dependencies.</param>
        public JavaScriptResource(string resourcePath, params IClientResource[] dependencies)
        {
            this.ResourcePath = resourcePath;
            // A null dependency array is treated as no dependencies.
            foreach (var dependency in dependencies ?? new IClientResource[0])
                this.Dependencies.Add(dependency);
        }

        /// <summary>
        /// Creates a new JavaScriptResource for a file embedded in an assembly (or overridden on
        /// disk under the resource URL).
        /// </summary>
        public JavaScriptResource(Assembly embeddedIn, string relativePath, params IClientResource[] dependencies)
            : base(embeddedIn, relativePath, dependencies)
        {
        }

        /// <summary>
        /// Gets or sets an optional character set assigned to the script tag.
        /// </summary>
        public string CharSet { get; set; }

        /// <summary>
        /// Writes a script tag to the writer.
        /// </summary>
        /// <param name="writer">Writer to render to.</param>
        /// <param name="resourceManager">Resource manager instance.</param>
        protected override void WriteHtml(HtmlTextWriter writer, ClientResourceManager resourceManager)
        {
            // ResolveResourcePath already encodes, so the path is encoded twice here; the charset
            // attribute appears only when set.
            writer.Write("<script type=\"text/javascript\" src=\"{0}\"", HttpUtility.HtmlAttributeEncode(resourceManager.ResolveResourcePath(this.ResourceUrl)));
            if (!string.IsNullOrEmpty(this.CharSet))
                writer.Write(" charset=\"{0}\"", HttpUtility.HtmlAttributeEncode(this.CharSet));
            writer.WriteLine("></script>");
        }
    }
}
