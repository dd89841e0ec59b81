/*
 * Turns a stream into a 200 OK response with the given content type, octet-stream by default. The
 * response content takes the stream and disposes it along with itself.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Evvovik.Api.AppServices.V2
{
    internal static class BaseExtensions
    {
        public static HttpResponseMessage CreateResponse(this Stream stream, string mimeType = "application/octet-stream")
        {
            var httpResponseMessage = new HttpResponseMessage();
            httpResponseMessage.Content = new StreamContent(stream);
            httpResponseMessage.Content.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
            httpResponseMessage.StatusCode = HttpStatusCode.OK;
            return httpResponseMessage;
        }
    }
}
