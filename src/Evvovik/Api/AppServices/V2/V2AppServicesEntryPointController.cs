/*
 * Answers GET on the bare v2 prefix with a fixed HTML page saying the service is running, with its
 * content type set to text/html.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

namespace Evvovik.Api.AppServices.V2
{
    [RoutePrefix(Constants.VersionRoutePrefix)]
    public class V2AppServicesEntryPointController: ApiController
    {
        [HttpGet]
        [Route("")]
        public HttpResponseMessage Get()
        {
            var httpResponseMessage = new HttpResponseMessage();
            httpResponseMessage.Content =
                new StringContent(@"
<html>
<body>
    <h1>Evvovik App Services V2</h1>
    <p>Service running...</p>
</body>
</html>
");
            httpResponseMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");

            return httpResponseMessage;
        }
    }
}
