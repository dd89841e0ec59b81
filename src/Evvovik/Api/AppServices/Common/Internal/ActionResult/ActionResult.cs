/*
 * Builds a Web API response that carries a fixed status code and a plain-text body, tied to the
 * request that produced it. ExecuteAsync wraps the synchronous Execute in an already completed
 * task, so the cancellation token is never read.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Evvovik.Api.AppServices.Common.Internal.ActionResult
{
    public class ActionResult : IHttpActionResult
    {
        public ActionResult(string message, HttpRequestMessage requestMessage, HttpStatusCode statusCode)
        {
            // Checking here lets Execute build the response without null checks.
            if (message == null) throw new ArgumentNullException(nameof(message));
            if (requestMessage == null) throw new ArgumentNullException(nameof(requestMessage));

            Message = message;
            RequestMessage = requestMessage;
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
        public string Message { get; }
        public HttpRequestMessage RequestMessage { get; }
        
        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(Execute());
        }

        /// <summary>
        /// Each call creates a new response.
        /// </summary>
        public HttpResponseMessage Execute()
        {
            var response = new HttpResponseMessage(StatusCode)
            {
                Content = new StringContent(Message),
                RequestMessage = RequestMessage
            };

            return response;
        }
    }
}
