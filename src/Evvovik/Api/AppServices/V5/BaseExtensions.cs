/*
 * Builds a 200 OK response that streams the given content with the given MIME type. It adds an
 * attachment Content-Disposition only when a file name with visible characters is given.
 */
namespace Evvovik.Api.AppServices.V5 {
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;

    /// <remarks>
    /// UPDATE ALWAYS IN Evvovik.Api.AppServices.V5!!!
    /// </remarks>
    static class BaseExtensions {
        public static HttpResponseMessage CreateResponse(Stream stream, string mimeType = "application/octet-stream", string downloadFilename = null) {
            var response = new HttpResponseMessage();
            // The stream is wrapped, not read here, and disposing the response disposes the
            // StreamContent and its stream.
            response.Content = new StreamContent(stream);
            response.Content.Headers.ContentType = new MediaTypeHeaderValue(mimeType);

            // A null, empty or whitespace-only name such as " " leaves out Content-Disposition
            // entirely.
            if (!string.IsNullOrWhiteSpace(downloadFilename))
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = downloadFilename };

            response.StatusCode = HttpStatusCode.OK;
            return response;
        }
    }
}
