/*
 * Serves GET on the bare "v3" route with a fixed HTML page. The page says the V3 app services are
 * running and does not touch any other component.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

namespace Evvovik.Api.AppServices.V3
{
    [RoutePrefix(Constants.VersionRoutePrefix)]
    public class V3AppServicesEntryPointController : ApiController
    {
        [HttpGet]
        [Route("")]
        public HttpResponseMessage Get()
        {
            var response = new HttpResponseMessage
            {
                Content = new StringContent("\r\n<html>\r\n<body>\r\n    <h1>Evvovik App Services V3</h1>\r\n    <p>Service running...</p>\r\n</body>\r\n</html>\r\n")
            };
            // StringContent defaults to text/plain, so the content type is replaced to make the
            // page render as HTML.
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");
            return response;
        }
    }
}
