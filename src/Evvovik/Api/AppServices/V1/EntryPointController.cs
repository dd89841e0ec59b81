/*
 * Answers GET on the empty route with a JSON array of every Web API action whose controller is in
 * this assembly, giving its action name, HTTP method, full URL and the URL without its query part.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using Newtonsoft.Json;
using VelnoLin.Tools.Extensions.Communication;

namespace Evvovik.Api.AppServices.V1
{
    /// <summary>
    /// Hiding this controller from the API explorer keeps the listing endpoint out of its own
    /// output.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    internal class EntryPointController : ApiController
    {

        private readonly IApiExplorer _apiExplorer;
        private readonly IWebApiAddressResolver _addressResolver;

        public EntryPointController(IApiExplorer apiExplorer, IWebApiAddressResolver addressResolver)
        {
            _apiExplorer = apiExplorer;
            _addressResolver = addressResolver;
        }


        [HttpGet]
        [Route("")]
        public HttpResponseMessage Get()
        {
            // The assembly check leaves out actions from other modules that share the same API
            // explorer.
            var routes = _apiExplorer.ApiDescriptions
                .Where(it => it.ActionDescriptor.ControllerDescriptor.ControllerType.Assembly == GetType().Assembly)
                .Select(apiDescription =>
                {
                    // For a relative path such as "patients?skip={skip}", ExampleUrl keeps only
                    // "patients", while Url keeps the whole template.
                    return
                        new
                        {
                            Name = apiDescription.ActionDescriptor.ActionName,
                            Method = apiDescription.HttpMethod.ToString(),
                            Url = $"{_addressResolver.GetBaseAddress(Request)}/{apiDescription.RelativePath}",
                            ExampleUrl = $"{_addressResolver.GetBaseAddress(Request)}/{apiDescription.RelativePath.Split('?').First()}"
                        };
                })
                .ToArray();

            var jsonString = JsonConvert.SerializeObject(routes);
            // StringContent given no media type is sent as text/plain, even though the body is
            // JSON.
            return new HttpResponseMessage(HttpStatusCode.OK) {Content = new StringContent(jsonString)};
        }
    }
}
