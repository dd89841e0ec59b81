/*
 * Serves binary metadata from a key-value store, keyed by anchor GUID, namespace and path, for
 * reading, existence checks and writing. The two GET actions share the private TryLoad, which
 * validates the three keys before querying the store. SaveMetadata runs the same checks itself and
 * then passes the request body to the store. The catch-all metadataPath segment lets a path
 * contain slashes.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Fundamentals.Authentication;
using Evvovik.Api.AppServicesTools;
using Evvovik.Api.AppServicesTools.Framework;


using DbContracts=VelnoLin.Business.Model.Contracts.ExternalMetadata;


namespace Evvovik.Api.AppServices.V5.Metadata
{
   [RoutePrefix("v5")]
   [SidexisLinkAuthenticator("FooBar")]
   [RequireHttps]
   public class V5MetadataServiceFacade : ApiController
   {
      /// <summary>
      /// The injected store is the only state, shared by all three actions.
      /// </summary>
      private readonly DbContracts.IKeyValueStore _keyValueStore;


      public V5MetadataServiceFacade(DbContracts.IKeyValueStore keyValueStore)
      {
         _keyValueStore = keyValueStore;
      }

      [HttpGet, Route("metadata/{anchorGuid}/{metadataNamespace}/{*metadataPath}"), ActionName("TryLoadMetadata")]
      public HttpResponseMessage TryLoadMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
      {
         var stream = TryLoad(anchorGuid, metadataNamespace, metadataPath);
         // A missing entry gives 204 No Content, not 404, so callers must check the status before
         // reading a body.
         if (stream == null)
            return new HttpResponseMessage { StatusCode = HttpStatusCode.NoContent };

         return stream.CreateResponse("application/octet-stream");
      }

      [HttpGet, Route("metadata/{anchorGuid}/query/{metadataNamespace}/{*metadataPath}"), ActionName("HasMetadata")]
      public bool HasMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
      {
         var stream = TryLoad(anchorGuid, metadataNamespace, metadataPath);
         if (stream != null)
         {
            // Only existence matters, so the loaded stream is disposed at once instead of
            // returned.
            stream.Dispose();
            return true;
         }

         return false;
      }


      private System.IO.Stream TryLoad(Guid anchorGuid, string metadataNamespace, string metadataPath)
      {
         // Throwing is how a 400 reaches the client from actions whose return types are
         // HttpResponseMessage and bool.
         if (anchorGuid == Guid.Empty)
            throw HttpExtensions.BadRequestException(this, "anchorGuid must not be empty.");

         if (string.IsNullOrWhiteSpace(metadataNamespace))
            throw HttpExtensions.BadRequestException(this,"metadataNamespace is not given.");

         if (string.IsNullOrWhiteSpace(metadataPath))
            throw HttpExtensions.BadRequestException(this, "metadataPath is not given.");

         return _keyValueStore.TryLoad(anchorGuid, metadataNamespace, metadataPath);
      }


      [HttpPut, Route("metadata/{anchorGuid}/{metadataNamespace}/{*metadataPath}"), ActionName("SaveMetadata")]
      public async Task<IHttpActionResult> SaveMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
      {
         // Same checks as TryLoad, returned as results because this action returns
         // IHttpActionResult.
         if (anchorGuid == Guid.Empty)
            return BadRequest("anchorGuid must not be empty.");

         if (string.IsNullOrWhiteSpace(metadataNamespace))
            return BadRequest("metadataNamespace is not given.");

         if (string.IsNullOrWhiteSpace(metadataPath))
            return BadRequest("metadataPath is not given.");


         // The body stream is disposed when Save returns, so Save must consume it before then.
         using (var stream = await Request.Content.ReadAsStreamAsync())
         {
            _keyValueStore.Save(anchorGuid, metadataNamespace, metadataPath, stream);
         }

         return Ok();
      }
   }
}
