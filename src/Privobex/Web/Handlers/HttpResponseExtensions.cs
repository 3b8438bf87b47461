using System;
using System.IO;
using System.Web;

namespace Privobex.Web.Handlers
{
    public static class HttpResponseExtensions
    {
        /// <summary>
        /// Clears the response and transmits the contents of a stream as a file response.
        /// </summary>
        /// <param name="response">Response to transmit the file on.</param>
        /// <param name="stream">Stream with the content to transmit.</param>
        /// <param name="fileName">File name to use in in response.</param>
        public static void TransmitStream(this HttpResponse response, Stream stream, string fileName)
        {
            // A null content type falls back to application/octet-stream.
            TransmitStream(response, stream, fileName, null);
        }

        /// <summary>
        /// Clears the response and transmits the contents of a stream as a file response.
        /// </summary>
        /// <param name="response">Response to transmit the file on.</param>
        /// <param name="stream">Stream with the content to transmit.</param>
        /// <param name="fileName">File name to use in in response.</param>
        /// <param name="contentType">Content type of the response.</param>
        public static void TransmitStream(this HttpResponse response, Stream stream, string fileName, string contentType)
        {
            if (response == null) throw new ArgumentNullException("response");
            if (stream == null) throw new ArgumentNullException("stream");

            // Clearing the headers drops anything set earlier, such as cookies or cache headers,
            // so only the headers below are sent.
            response.Clear();
            response.ClearHeaders();
            response.ClearContent();
            // With buffering off, each 32 KB chunk goes to the client as it is read instead of the
            // whole stream being held in memory.
            response.BufferOutput = false;

            // Stream.Length needs a seekable stream, and the Content-Length header promises
            // exactly Length - Position bytes.
            response.AppendHeader("Content-Length", (stream.Length - stream.Position).ToString());
            response.ContentType = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
            if (!string.IsNullOrEmpty(fileName))
                response.AppendHeader("Content-Disposition", string.Format("attachment; filename=\"{0}\"", fileName));

            var buffer = new byte[32768];
            int read = stream.Read(buffer, 0, buffer.Length);
            // Stops early if the client disconnects, so the response can end up shorter than the
            // stated Content-Length.
            while (response.IsClientConnected && read > 0)
            {
                response.OutputStream.Write(buffer, 0, read);
                read = stream.Read(buffer, 0, buffer.Length);
            }
        }
    }
}
