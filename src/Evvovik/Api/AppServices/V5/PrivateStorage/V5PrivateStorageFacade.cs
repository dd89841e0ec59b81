/*
 * Exposes a private file store over HTTPS as a REST resource addressed by a namespace and a
 * relative path. Each action checks the route values, maps them to a backslash-separated store
 * path through GetPath, and hands that path to PrivateStore. Get first tries the path as a
 * directory and returns a listing with absolute links, and loads it as a file only when no
 * directory is found. Save writes the request body, and Delete removes the entry.
 */
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Results;
using VelnoLin.Fundamentals.Authentication;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Communication;
using Evvovik.Api.AppServices.V5.Types.PrivateStorage;

namespace Evvovik.Api.AppServices.V5.PrivateStorage
{
    [RoutePrefix("v5/privateStorage")]
    [SidexisLinkAuthenticator("FooBar")]
    [RequireHttps]   
    public class V5PrivateStorageFacade : ApiController
    {
        private readonly PrivateStore _privateStore;
        private readonly ISecuredWebApiAddressResolver _addressResolver;
        
        public V5PrivateStorageFacade(PrivateStore privateStore, ISecuredWebApiAddressResolver addressResolver)
        {
            _privateStore = privateStore;
            _addressResolver = addressResolver;
        }

        [HttpGet]
        [Route("{namespace}/{*relativePath}")] //the 'stretched' placeholder relativePath is required to give a leading and trailing '/'
        [ActionName("Get")]    
        [ResponseType(typeof (DirectoryList))]
        public IHttpActionResult Get(string @namespace, string relativePath)
        {
            if (string.IsNullOrWhiteSpace(@namespace))
            {
                return BadRequest("namespace is not given.");
            }

            // A non-null result means the path names a directory. Listing is tried before loading,
            // so a directory never falls through to the file branch.
            var directory = _privateStore.TryList(GetPath(@namespace, relativePath));

            if (directory != null)
            {
                var baseAddress = _addressResolver.GetSecuredBaseAddress(Request);
                // The listing's base address mirrors the request route so the converter can build
                // links to the entries below it.
                var directoryAbsoluteAddress = baseAddress + "/v5/privateStorage/" + @namespace;

                if (!string.IsNullOrWhiteSpace(relativePath))
                {
                    directoryAbsoluteAddress += "/" + relativePath;
                }

                var directoryListConverter = new DirectoryListConverter(directory, directoryAbsoluteAddress);
                return Ok(directoryListConverter.ToDirectoryList());
            }

            var stream = _privateStore.TryLoad(GetPath(@namespace, relativePath));

            if (stream == null)
            {
                return NotFound();
            }

            // Files are streamed back as application/octet-stream whatever their content.
            return new ResponseMessageResult(BaseExtensions.CreateResponse(stream, "application/octet-stream", null));
        }

        [HttpPut]
        [Route("{namespace}/{*relativePath}")] //the 'stretched' placeholder relativePath is required to give a leading and trailing '/'
        [ActionName("Save")]                           
        public async Task<IHttpActionResult> Save(string @namespace, string relativePath)
        {
            if (string.IsNullOrWhiteSpace(@namespace))
            {
                return BadRequest("namespace is not given.");
            }

            if (string.IsNullOrWhiteSpace(relativePath))
            {
                return BadRequest("relativePath is not given.");
            }

            // An empty body is saved through the overload without a stream. A missing
            // Content-Length header gives null, which is not 0, so such requests go on to read the
            // body.
            if (Request.Content.Headers.ContentLength == 0)
            {
                await _privateStore.Save(GetPath(@namespace, relativePath));
            }
            else
            {
                // The request stream is disposed once the store has finished saving it.
                using (var stream = await Request.Content.ReadAsStreamAsync())
                {
                    await _privateStore.Save(GetPath(@namespace, relativePath), stream);
                }
            }

            return Ok();
        }

        [HttpDelete]
        [Route("{namespace}/{*relativePath}")] //the 'stretched' placeholder relativePath is required to give a leading and trailing '/'
        [ActionName("Delete")]                           
        public IHttpActionResult Delete(string @namespace, string relativePath)
        {
            if (string.IsNullOrWhiteSpace(@namespace))
            {
                return BadRequest("namespace is not given.");
            }
            
            if (string.IsNullOrWhiteSpace(relativePath))
            {
                return BadRequest("relativePath is not given.");
            }

            try
            {
                // A DirectoryNotFoundException from the store becomes 404; any other exception
                // propagates.
                _privateStore.Delete(GetPath(@namespace, relativePath));    
            }
            catch (DirectoryNotFoundException)
            {
                return NotFound();
            }
            
            return Ok();
        }

        /// <summary>
        /// Example: namespace "a" with relativePath "b/c%20d.txt" gives a\b\c d.txt. Decoding
        /// happens before slashes are converted, so an encoded %2F also becomes a separator. A
        /// blank relativePath leaves just the namespace.
        /// </summary>
        private static string GetPath(string @namespace, string relativePath)
        {
            var path = @namespace;

            if (!string.IsNullOrWhiteSpace(relativePath))
            {
                path += @"\" + HttpUtility.UrlDecode(relativePath);
            }

            path = path.Replace("/", @"\");

            return path;
        }
    }
}
