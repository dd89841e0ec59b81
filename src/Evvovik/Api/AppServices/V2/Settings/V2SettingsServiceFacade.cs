/*
 * Reads and writes global configuration blobs under a string key through the categorized
 * configuration service. The bytes pass through as a raw stream in both directions.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V2.Settings
{
    [RoutePrefix(Constants.VersionRoutePrefix + "/settings")]
    public class V2SettingsServiceFacade: ApiController
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

        public V2SettingsServiceFacade(IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
        }

        [HttpGet]
        [Route("{key}")]
        [ActionName("TryLoadSettings")]
        public HttpResponseMessage TryLoadSettings(string key)
        {
            // A blank key is refused before the configuration is touched; this action throws the
            // 400, while SaveSettings returns one.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw HttpExtensions.BadRequestException(this, $"{nameof(key)} is not given.");
            }

            var settingsStream = _categorizedConfiguration.TryLoadGlobalConfigurationFor(key);
            // When no settings are stored for the key, the answer is 204 No Content, not 404.
            if (settingsStream == null)
            {
                return new HttpResponseMessage { StatusCode = HttpStatusCode.NoContent };
            }
            
            return settingsStream.CreateResponse();
        }

        [HttpPut]
        [Route("{key}")]
        [ActionName("SaveSettings")]
        public async Task<IHttpActionResult> SaveSettings(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return BadRequest($"{nameof(key)} is not given.");
            }
            
            // The request body stream is disposed once StoreGlobalConfigurationFor returns, so the
            // store has to consume it before then.
            using (var sourceStream = await Request.Content.ReadAsStreamAsync())
            {
                _categorizedConfiguration.StoreGlobalConfigurationFor(sourceStream, key);
            }

            return Ok();
        }
    }
}
