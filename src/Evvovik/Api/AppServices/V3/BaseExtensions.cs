/*
 * Wraps a stream in a 200 OK response with the given content type, which defaults to
 * application/octet-stream. When a non-blank file name is given, it adds an attachment
 * Content-Disposition that carries that name.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Evvovik.Api.AppServices.V3
{
    internal static class BaseExtensions
    {
        public static HttpResponseMessage CreateResponse(System.IO.Stream stream, string mimeType = "application/octet-stream", string downloadFilename = null)
        {
            HttpResponseMessage response = new HttpResponseMessage();
            response.Content = new StreamContent(stream);
            response.Content.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
            // A null, empty or whitespace-only name leaves Content-Disposition unset.
            if (!string.IsNullOrWhiteSpace(downloadFilename))
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") {FileName = downloadFilename};
            response.StatusCode = HttpStatusCode.OK;
            return response;
        }
    }
}
