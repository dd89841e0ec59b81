using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;

namespace Evvovik.Api.AppServicesTools.Framework
{
    /// <summary>
    /// Responses and errors of the app service controllers. Each ...Exception method returns the
    /// exception for the caller to throw; Web API turns it into a response of that status whose body is
    /// the message as an HttpError.
    /// </summary>
    public static partial class HttpExtensions
    {
        /// <summary>
        /// 423 Locked has no member in <see cref="HttpStatusCode"/>.
        /// </summary>
        private const HttpStatusCode Locked = (HttpStatusCode)423;

        public static HttpResponseException HttpException(this ApiController controller, HttpStatusCode statusCode, string message)
        {
            var response = controller.Request != null
                ? controller.Request.CreateErrorResponse(statusCode, message)
                : ErrorResponse(statusCode, message);

            return new HttpResponseException(response);
        }

        /// <summary>
        /// The error response where no request is at hand to negotiate the format: the HttpError as JSON.
        /// </summary>
        internal static HttpResponseMessage ErrorResponse(HttpStatusCode statusCode, string message)
        {
            return new HttpResponseMessage(statusCode)
            {
                Content = new ObjectContent<HttpError>(new HttpError(message), new JsonMediaTypeFormatter())
            };
        }

        public static HttpResponseException BadRequestException(this ApiController controller, string message)
        {
            return controller.HttpException(HttpStatusCode.BadRequest, message);
        }

        public static HttpResponseException NotFoundException(this ApiController controller, string message)
        {
            return controller.HttpException(HttpStatusCode.NotFound, message);
        }

        public static HttpResponseException NotSupportedException(this ApiController controller, string message = "The request is not supported.")
        {
            return controller.HttpException(HttpStatusCode.NotImplemented, message);
        }

        public static HttpResponseException ForbiddenException(this ApiController controller, string message)
        {
            return controller.HttpException(HttpStatusCode.Forbidden, message);
        }

        /// <summary>
        /// The resource is held by a lock of another user or station.
        /// </summary>
        public static HttpResponseException LockedException(this ApiController controller)
        {
            return controller.HttpException(Locked, "The resource is locked.");
        }

        /// <summary>
        /// The media with the given id is no longer kept on this server (it was moved out).
        /// </summary>
        public static HttpResponseException MovedException(this ApiController controller, string id)
        {
            return controller.HttpException(HttpStatusCode.MovedPermanently, $"The media '{id}' has been moved.");
        }

        /// <summary>
        /// The request body as bytes, e.g. an uploaded image, volume or package.
        /// </summary>
        public static Task<byte[]> ReadBinaryContent(this ApiController controller)
        {
            return controller.Request.Content.ReadAsByteArrayAsync();
        }

        /// <summary>
        /// A 200 response whose content is the stream; the response disposes the stream. With a file
        /// name, the content is marked as an attachment of that name.
        /// </summary>
        public static HttpResponseMessage CreateResponse(this Stream stream, string mimeType = "application/octet-stream", string downloadFilename = null)
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(stream) };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue(mimeType);

            if (!string.IsNullOrWhiteSpace(downloadFilename))
            {
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = downloadFilename };
            }

            return response;
        }

        public static HttpResponseMessage CreateResponse(this ApiController controller, Stream stream, string mimeType, string downloadFilename = null)
        {
            return stream.CreateResponse(mimeType, downloadFilename);
        }
    }
}
