/*
 * Answers an authenticated GET on the bare v5 route, over HTTPS only, with a fixed HTML page. A
 * caller can use it to check that the V5 services respond.
 */
namespace Evvovik.Api.AppServices.V5 {
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Web.Http;
    using VelnoLin.Fundamentals.Authentication;

    /// <remarks>
    /// UPDATE ALWAYS IN Evvovik.Api.AppServices.V5!!!
    /// </remarks>
    [RoutePrefix(Constants.VersionRoutePrefix)]
    public class V5AppServicesEntryPointController : ApiController {
        [HttpGet]
        [Route("")]
        [SidexisLinkAuthenticator(Constants.BasicAuthenticatorName)]
        [RequireHttps]
        public HttpResponseMessage Get() {
            // The status is never set, so it keeps HttpResponseMessage's default of 200 OK.
            var response = new HttpResponseMessage();
            response.Content = new StringContent(@"<html><body>    <h1>Evvovik App Services V5</h1>    <p>Service running...</p></body></html>");
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");
            return response;
        }
    }
}
