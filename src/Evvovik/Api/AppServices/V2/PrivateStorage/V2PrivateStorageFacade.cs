namespace Evvovik.Api.AppServices.V2.PrivateStorage
{
    using System.IO;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Http;
    using System.Web.Http.Description;
    using System.Web.Http.Results;
    using VelnoLin.Tools.Extensions.Communication;
    using AppServices.V2.Types.PrivateStorage;

    /// <summary>
    ///     API-Facade für den Zugriff auf die Privaten Speicher des SIDEXIS-Systems.
    /// </summary>
    [RoutePrefix("v2/privateStorage")]
    public class V2PrivateStorageFacade : ApiController
    {
        private readonly PrivateStore _privateStore;
        private readonly IWebApiAddressResolver _addressResolver;

        /// <summary>
        ///     Initializes a new instance of the <see cref="V2PrivateStorageFacade" /> class.
        /// </summary>
        /// <param name="privateStore">Instanz des Speichers</param>
        /// <param name="addressResolver">Server Adressen Auflöser</param>
        public V2PrivateStorageFacade(PrivateStore privateStore, IWebApiAddressResolver addressResolver)
        {
            _privateStore = privateStore;
            _addressResolver = addressResolver;
        }

        /// <summary>
        ///     Abfrage der Daten in dem Speicher.
        /// </summary>
        /// <param name="namespace">Der Namespace des zuerfragenden Speicher.</param>
        /// <param name="relativePath">Relativer Pfad im Speicher.</param>
        /// <returns>Falls Daten in dem Namespace mit dem relativen Pfad vorhanden sind werden die entsprechenden Daten zurückgegeben.</returns>
        [HttpGet]
        [Route("{namespace}/{*relativePath}")]
        [ActionName("Get")]
        [ResponseType(typeof(DirectoryList))]
        public IHttpActionResult Get(string @namespace, string relativePath)
        {
            if (string.IsNullOrWhiteSpace(@namespace))
            {
                return BadRequest("namespace is not given.");
            }

            // A path that names an existing directory is listed; otherwise the same path is tried
            // as a file, so a directory wins when both could match.
            var directoryInfo = _privateStore.TryList(GetPath(@namespace, relativePath));
            if (directoryInfo != null)
            {
                // The base address repeats the route including the requested subpath, so file URLs
                // in the listing can be used directly with this Get endpoint.
                var baseAddress = _addressResolver.GetBaseAddress(Request) + "/v2/privateStorage/" + @namespace;

                if (!string.IsNullOrWhiteSpace(relativePath))
                {
                    baseAddress += "/" + relativePath;
                }

                var converter = new DirectoryListConverter(directoryInfo, baseAddress);
                return Ok(converter.ToDirectoryList());
            }

            var stream = _privateStore.TryLoad(GetPath(@namespace, relativePath));
            if (stream == null)
            {
                return NotFound();
            }

            // A missing or rejected file path gives 404 above; path format errors from TryLoad
            // raise a plain Exception instead.
            return new ResponseMessageResult(stream.CreateResponse("application/octet-stream"));
        }

        /// <summary>
        ///     Speicherung der Daten in dem Speicher.
        /// </summary>
        /// <param name="namespace">Der Namespace des zu beschreibenden Speicher.</param>
        /// <param name="relativePath">Relativer Pfad im Speicher.</param>
        /// <returns>
        ///     Falls die Daten erfolgreich gespeichert werden konnten wird der Statuscode 200 zurückgegeben.
        ///     Fehler führen zu der Rückgabe des Statuscode 404.
        /// </returns>
        /// <exception cref="System.Runtime.Serialization.SerializationException">
        /// </exception>
        [HttpPut]
        [Route("{namespace}/{*relativePath}")]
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

            // An empty body creates a directory, any other body is saved as a file. A missing
            // Content-Length is null, not 0, so it takes the file branch.
            if (Request.Content.Headers.ContentLength == 0)
            {
                await _privateStore.Save(GetPath(@namespace, relativePath));
            }
            else
            {
                using (var stream = await Request.Content.ReadAsStreamAsync())
                {
                    await _privateStore.Save(GetPath(@namespace, relativePath), stream);
                }
            }

            return Ok();
        }

        /// <summary>
        ///     Löscht die Daten in dem Namespace.
        /// </summary>
        /// <param name="namespace">Der Namespace des zu löschenden Speicher.</param>
        /// <param name="relativePath">Relativer Pfad im Speicher.</param>
        /// <returns>
        ///     Falls die Daten erfolgreich des Namespaces gelöscht werden konnte wird der Statuscode 200 zurückgegeben.
        ///     Fehler führen zu der Rückgabe des Statuscode 404.
        /// </returns>
        [HttpDelete]
        [Route("{namespace}/{*relativePath}")]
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

            // Only a path that is neither file nor directory maps to 404; path format errors from
            // the store are not caught here.
            try
            {
                _privateStore.Delete(GetPath(@namespace, relativePath));
            }
            catch (DirectoryNotFoundException)
            {
                return NotFound();
            }

            return Ok();
        }

        /// <summary>
        ///     Gibt den absoluten Pfad zurück in dem auf die privaten Daten kombiniert durch Namespace und relativen Pfad
        ///     zugegriffen werden kann.
        /// </summary>
        /// <param name="namespace">Der Namespace des zu verwendenden Speicher.</param>
        /// <param name="relativePath">Gibt den relativen Pfad.</param>
        /// <returns>Der absolute Pfad.</returns>
        private static string GetPath(string @namespace, string relativePath)
        {
            // Builds the store key, for example namespace "ns" and relativePath "a%2Fb/c" give
            // "ns\a\b\c": the relative part is URL-decoded first and then every "/" becomes "\",
            // so encoded slashes also split the path.
            var path = @namespace;
            if (!string.IsNullOrWhiteSpace(relativePath))
            {
                path += "\\" + HttpUtility.UrlDecode(relativePath);
            }

            path = path.Replace("/", "\\");
            return path;
        }
    }
}
