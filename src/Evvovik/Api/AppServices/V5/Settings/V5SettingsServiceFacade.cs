/*
 * HTTPS-only Web API controller under v5/settings that reads and writes global configuration blobs
 * keyed by a route segment, passing them as raw bytes to and from the categorized configuration
 * store. GET returns the stored data as application/octet-stream and PUT stores the request body.
 * Both reject a blank key: GET by throwing a bad-request exception and PUT by returning a
 * BadRequest result.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Authentication;
using static Evvovik.Api.AppServicesTools.Framework.HttpExtensions;

namespace Evvovik.Api.AppServices.V5.Settings
{
  [RoutePrefix("v5/settings")]
  [SidexisLinkAuthenticator("FooBar")]
  [RequireHttps]
  public class V5SettingsServiceFacade : ApiController
  {
    private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

    public V5SettingsServiceFacade(IFenterixCategorizedConfiguration categorizedConfiguration)
    {
      _categorizedConfiguration = categorizedConfiguration;
    }

    [Route("{key}"), ActionName("TryLoadSettings"), HttpGet]
    public HttpResponseMessage TryLoadSettings(string key)
    {
      if (string.IsNullOrWhiteSpace(key)) throw this.BadRequestException("key is not given.");

      var settingsStream = _categorizedConfiguration.TryLoadGlobalConfigurationFor(key);

      // A null stream means nothing is stored for the key, so the client gets 204 No Content
      // rather than an error status.
      if (settingsStream == null)
      {
        return new HttpResponseMessage { StatusCode = HttpStatusCode.NoContent };
      }

      return settingsStream.CreateResponse("application/octet-stream", null);
    }

    [Route("{key}"), ActionName("SaveSettings"), HttpPut]
    public async Task<IHttpActionResult> SaveSettings(string key)
    {
      if (string.IsNullOrWhiteSpace(key)) return BadRequest("key is not given.");

      var stream = await Request.Content.ReadAsStreamAsync();

      // The request stream is disposed as soon as StoreGlobalConfigurationFor returns, so the
      // store must have finished reading it by then.
      using (stream)
      {
        _categorizedConfiguration.StoreGlobalConfigurationFor(stream, key);
      }

      return Ok();
    }
  }
}
