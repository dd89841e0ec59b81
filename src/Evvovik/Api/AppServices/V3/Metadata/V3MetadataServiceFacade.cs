/*
 * Exposes a key-value metadata store over HTTP under v3/metadata, where each entry is addressed by
 * an anchor GUID, a namespace and a path. The {*metadataPath} catch-all lets the path contain
 * slashes. A GET returns the stored bytes or 204 No Content when nothing is stored, a GET with the
 * literal query segment only reports whether an entry exists, and a PUT stores the request body.
 * Both GET actions validate through TryLoad, which throws bad-request exceptions, while
 * SaveMetadata does the same checks but returns BadRequest results.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V3.Metadata
{
    [RoutePrefix("v3")]
    public class V3MetadataServiceFacade : ApiController
    {
        private readonly IKeyValueStore _keyValueStore;

        public V3MetadataServiceFacade(IKeyValueStore keyValueStore)
        {
            _keyValueStore = keyValueStore;
        }

        [HttpGet]
        [Route("metadata/{anchorGuid}/{metadataNamespace}/{*metadataPath}")]
        [ActionName(nameof(TryLoadMetadata))]
        public HttpResponseMessage TryLoadMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            Stream result = TryLoad(anchorGuid, metadataNamespace, metadataPath);
            // Found content is streamed back as application/octet-stream with no download file
            // name.
            return result == null ? new HttpResponseMessage {StatusCode = HttpStatusCode.NoContent } : this.CreateResponse(result, "application/octet-stream", null);
        }

        [HttpGet]
        [Route("metadata/{anchorGuid}/query/{metadataNamespace}/{*metadataPath}")]
        [ActionName(nameof(HasMetadata))]
        public bool HasMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            Stream result = TryLoad(anchorGuid, metadataNamespace, metadataPath);
            if (result != null)
            {
                // The stream is opened only to test existence, so it is disposed right away.
                result.Dispose();
                return true;
            }

            return false;
        }

        private Stream TryLoad(Guid anchorGuid,
            string metadataNamespace, 
            string metadataPath)
        {
            // An empty GUID, or a blank or whitespace namespace or path, is rejected before the
            // store is asked.
            if (anchorGuid.Equals(Guid.Empty))
                throw this.BadRequestException("anchorGuid must not be empty.");
            if (string.IsNullOrWhiteSpace(metadataNamespace))
                throw this.BadRequestException("metadataNamespace is not given.");
            if (string.IsNullOrWhiteSpace(metadataPath))
                throw this.BadRequestException("metadataPath is not given.");

            return _keyValueStore.TryLoad(anchorGuid, metadataNamespace, metadataPath);
        }

        [HttpPut]
        [Route("metadata/{anchorGuid}/{metadataNamespace}/{*metadataPath}")]
        [ActionName(nameof(SaveMetadata))]
        public async Task<IHttpActionResult> SaveMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            if (anchorGuid.Equals(Guid.Empty))
                return BadRequest("anchorGuid must not be empty.");
            if (string.IsNullOrWhiteSpace(metadataNamespace))
                return BadRequest("metadataNamespace is not given.");
            if (string.IsNullOrWhiteSpace(metadataPath))
                return BadRequest("metadataPath is not given.");

            // The body stream is disposed as soon as Save returns, so Save must finish reading it
            // before then.
            using (Stream content = await Request.Content.ReadAsStreamAsync())
                _keyValueStore.Save(anchorGuid, metadataNamespace, metadataPath, content);
            return Ok();
        }
    }
}
