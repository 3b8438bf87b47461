/*
 * Renders an embedded template as a script element of type text/html. The element's id is the
 * HTML-attribute-encoded TemplateId, so client code can find the template by that id. The resource
 * text is streamed between the opening and closing tags as it is.
 */
using System.Reflection;
using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    public sealed class KnockoutTemplateResource : ClientResource
    {
        /// <summary>
        /// Gets or sets the template ID
        /// </summary>
        public string TemplateId { get; set; }

        public KnockoutTemplateResource(Assembly embeddedIn, string relativePath)
            : base(embeddedIn, relativePath, null)
        {
        }

        protected override void WriteHtml(HtmlTextWriter writer, ClientResourceManager resourceManager)
        {
            writer.Write("<script id=\"{0}\" type=\"text/html\">", System.Web.HttpUtility.HtmlAttributeEncode(this.TemplateId));
            // The stream and the reader are both disposed once copying ends, even if a write
            // throws.
            using (var stream = this.GetResource(resourceManager))
            using (var reader = new System.IO.StreamReader(stream))
            {
                // Copies the text in chunks of 4096 characters rather than reading it all at once.
                // The loop stops when Read returns 0 at the end of the stream.
                var buffer = new char[4096];
                var charsRead = reader.Read(buffer, 0, buffer.Length);
                while (charsRead > 0)
                {
                    writer.Write(buffer, 0, charsRead);
                    charsRead = reader.Read(buffer, 0, buffer.Length);
                }
            }
            writer.Write("</script>");
        }
    }
}
