/*
 * Copies text from a stream produced by a factory into the HTML writer unchanged. The factory is
 * called on each WriteHtml, so every render opens a new stream and disposes it when done.
 */
using System;
using System.IO;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;

namespace Privobex.Web.DP
{
    [Undisclosed]
    public sealed class HtmlStreamWriter : ISimpleControl
    {
        private Func<Stream> getStream;

        public HtmlStreamWriter(Func<Stream> getStream)
        {
            if (getStream == null)
                throw new ArgumentNullException("getStream");
            this.getStream = getStream;
        }

        public void WriteHtml(HtmlTextWriter writer)
        {
            using (var htmlStream = this.getStream())
            {
                // Factories in the DP bases return null when no embedded .html exists, which is
                // reported here.
                if (htmlStream == null)
                    throw new InvalidOperationException("The HtmlResource stream is null; this can happen if there is no matching \".cs.html\" file next to the Page or Control, the CreateMainContentControl() method was not overridden (for DpPages), or the WriteInnerHtml() method (for DpControls)");
                // The stream is decoded with the writer's encoding, so resource bytes must use
                // that encoding.
                using (var reader = new StreamReader(htmlStream, writer.Encoding))
                {
                    // Copies in 32768-character chunks until Read returns 0.
                    var buffer = new char[32768];
                    int readCount = reader.Read(buffer, 0, buffer.Length);
                    while (readCount > 0)
                    {
                        writer.Write(buffer, 0, readCount);
                        readCount = reader.Read(buffer, 0, buffer.Length);
                    }
                }
            }
        }
    }
}
