/*
 * Exposes global configuration blobs over HTTP under v3/settings, keyed by the route segment, with
 * the categorized configuration service as the only store. A GET returns the stored bytes as an
 * octet stream, or 204 with no body when nothing is stored. A PUT hands the raw request body to
 * the service under the same key.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Api.AppServicesTools.Framework;
/// <summary>
/// Handle settings requests.
/// </summary>
namespace Evvovik.Api.AppServices.V3.Settings
{
    [RoutePrefix("v3/settings")]
    public class V3SettingsServiceFacade : ApiController
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

        public V3SettingsServiceFacade(IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
        }

        [HttpGet]
        [Route("{key}")]
        [ActionName("TryLoadSettings")]
        public HttpResponseMessage TryLoadSettings(string key)
        {
            // A blank key is rejected with 400 before the configuration service is called;
            // SaveSettings below makes the same check.
            if (string.IsNullOrWhiteSpace(key))
                throw this.BadRequestException("key is not given.");

            var configuration = _categorizedConfiguration.TryLoadGlobalConfigurationFor(key);

            // A missing configuration is not an error here: the caller gets 204 No Content instead
            // of 404.
            if (configuration != null)
                return configuration.CreateResponse("application/octet-stream");
            else
                return new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.NoContent
                };
        }

        [HttpPut]
        [Route("{key}")]
        [ActionName("SaveSettings")]
        public async Task<IHttpActionResult> SaveSettings(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return BadRequest("key is not given.");
            // The request stream is disposed as soon as the store call returns, so the service has
            // to finish reading it inside this block.
            using (var requestStream = await this.Request.Content.ReadAsStreamAsync())
                _categorizedConfiguration.StoreGlobalConfigurationFor(requestStream, key);

            return Ok();
        }
    }
}
