using System;

namespace Evvovik.Api.AppServices.V2.Metadata
{
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Web.Http;
    using AppServices;
    using AppServices.V2.Types.Metadata;
    using AppServicesTools.Framework;
    using VelnoLin.Api.DeviceService.V2.Types;
    using VelnoLin.Business.Model.Contracts.ExternalMetadata;
    using VelnoLin.Data.Management.Contracts;
    using VelnoLin.Data.MediaManagement.Contracts;
    using VelnoLin.Data.OrderManagement.Contracts;
    using VelnoLin.Data.PatientManagement.Contracts;

    /// <summary>
    ///     API-Facade für den Zugriff auf die OCE-Metadaten des SIDEXIS-Systems.
    /// </summary>
    [RoutePrefix("v2")]
    public class V2MetadataServiceFacade : ApiController
    {
        private readonly IOrderDataService _orderDataService;
        private readonly IPatientDataService _patientDataService;
        private readonly IKeyValueStore _keyValueStore;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IDeviceService _deviceService;

        /// <summary>
        ///     Initializes a new instance of the <see cref="V2MetadataServiceFacade" /> class.
        /// </summary>
        /// <param name="orderDataService">Order-Data-Service.</param>
        /// <param name="patientDataService">Patienten-Data-Service.</param>
        /// <param name="mediaBaseDataService">Medien-Data-Service</param>
        /// <param name="keyValueStore">Key-Value-Store</param>
        /// <param name="deviceService">DeviceService</param>
        public V2MetadataServiceFacade(IOrderDataService orderDataService, IPatientDataService patientDataService, IMediaBaseDataService mediaBaseDataService, IKeyValueStore keyValueStore,
            IDeviceService deviceService)
        {
            _orderDataService = orderDataService;
            _patientDataService = patientDataService;
            _mediaBaseDataService = mediaBaseDataService;
            _keyValueStore = keyValueStore;
            _deviceService = deviceService;
        }

        /// <summary>
        ///     Lädt die Metadaten einer Entität.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="anchorGuid">The anchor guid.</param>
        /// <param name="metadataNamespace">The metadata namespace.</param>
        /// <param name="metadataPath">The metadata path.</param>
        /// <returns>HttpResponseMessage.</returns>
        [HttpGet]
        [Route("{entityType}/{anchorGuid}/metadata/{metadataNamespace}/{*metadataPath}")]
        [ActionName("TryLoadMetadata")]
        public HttpResponseMessage TryLoadMetadata(MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // The entity is checked first, so an unknown anchor answers 404 even when namespace or
            // path are also missing.
            if (!IsEntityPresent(anchorGuid, entityType))
            {
                throw this.NotFoundException("anchorGuid");
            }

            var stream = TryLoad(anchorGuid, metadataNamespace, metadataPath);

            // A known entity without that metadata entry answers 204 No Content instead of 404, so
            // callers can tell a missing anchor from a missing entry.
            if (stream == null)
            {
                return new HttpResponseMessage { StatusCode = HttpStatusCode.NoContent };
            }

            return stream.CreateResponse("application/octet-stream");
        }

        /// <summary>
        ///     Prüft ob Metadata existiert.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="anchorGuid">The anchor guid.</param>
        /// <param name="metadataNamespace">The metadata namespace.</param>
        /// <param name="metadataPath">The metadata path.</param>
        /// <returns></returns>
        [HttpGet]
        [Route("{entityType}/{anchorGuid}/metadata/query/{metadataNamespace}/{*metadataPath}")]
        [ActionName("HasMetadata")]
        public bool HasMetadata(MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // Unlike TryLoadMetadata, an unknown anchor yields false instead of 404; missing
            // namespace or path still produce 400 from TryLoad.
            if (!IsEntityPresent(anchorGuid, entityType))
            {
                return false;
            }

            var stream = TryLoad(anchorGuid, metadataNamespace, metadataPath);

            if (stream != null)
            {
                // The stream is only opened to test for existence, so it is released at once.
                stream.Dispose();
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Tries to load the specified anchor GUID.
        /// </summary>
        /// <param name="anchorGuid">The anchor GUID.</param>
        /// <param name="metadataNamespace">The metadata namespace.</param>
        /// <param name="metadataPath">The metadata path.</param>
        /// <returns>Stream.</returns>
        private System.IO.Stream TryLoad(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // Shared input checks for both read endpoints; each failure becomes a 400 response.
            if (anchorGuid.Equals(Guid.Empty))
            {
                throw this.BadRequestException("anchorGuid must not be empty.");
            }

            if (string.IsNullOrWhiteSpace(metadataNamespace))
            {
                throw this.BadRequestException("metadataNamespace is not given.");
            }

            if (string.IsNullOrWhiteSpace(metadataPath))
            {
                throw this.BadRequestException("metadataPath is not given.");
            }

            return _keyValueStore.TryLoad(anchorGuid, metadataNamespace, metadataPath);
        }

        /// <summary>
        ///     Saves the meta data.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="anchorGuid">The anchor GUID.</param>
        /// <param name="metadataNamespace">The metadata namespace.</param>
        /// <param name="metadataPath">The metadata path.</param>
        /// <returns>IHttpActionResult.</returns>
        [HttpPut]
        [Route("{entityType}/{anchorGuid}/metadata/{metadataNamespace}/{*metadataPath}")]
        [ActionName("SaveMetadata")]
        public async Task<IHttpActionResult> SaveMetadata(MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // Same checks as TryLoad, but returned as results because this action returns
            // IHttpActionResult; they run before the entity check so bad input answers 400 rather
            // than 404.
            if (anchorGuid.Equals(Guid.Empty))
            {
                return BadRequest("anchorGuid must not be empty.");
            }

            if (string.IsNullOrWhiteSpace(metadataNamespace))
            {
                return BadRequest("metadataNamespace is not given.");
            }

            if (string.IsNullOrWhiteSpace(metadataPath))
            {
                return BadRequest("metadataPath is not given.");
            }

            if (!IsEntityPresent(anchorGuid, entityType))
            {
                return NotFound();
            }

            // The request body is stored as-is under anchor, namespace and path; the stream is
            // disposed after Save returns.
            using (var stream = await Request.Content.ReadAsStreamAsync())
            {
                _keyValueStore.Save(anchorGuid, metadataNamespace, metadataPath, stream);
            }

            return Ok();
        }

        /// <summary>
        /// Determines whether [is entity present] [the specified anchor unique identifier].
        /// </summary>
        /// <param name="anchorGuid">The anchor unique identifier.</param>
        /// <param name="entityType">Type of the entity.</param>
        /// <returns><c>true</c> if [is entity present] [the specified anchor unique identifier]; otherwise, <c>false</c>.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">entityType</exception>
        private bool IsEntityPresent(Guid anchorGuid, MetadataEntityType entityType)
        {
            // Maps the route's entity type to the service that knows that kind of entity. Devices
            // and quality checks have no lookup by Guid, so their full lists are loaded and
            // scanned, which costs one full query per request.
            switch (entityType)
            {
                case MetadataEntityType.Media:
                    return _mediaBaseDataService.GetByGuid(anchorGuid) != null;
                case MetadataEntityType.Order:
                    return _orderDataService.GetByGuid(anchorGuid) != null;
                case MetadataEntityType.Patient:
                    return _patientDataService.GetByGuid(anchorGuid) != null;
                case MetadataEntityType.Device:
                    return _deviceService.GetDevices(null, true).Any(it => it.Guid == anchorGuid);
                case MetadataEntityType.QualityCheck:
                    return _deviceService.GetQualityChecks(true).Any(it => it.Guid == anchorGuid);
                default:
                    // An entity type without a case here ends the request with an exception
                    // instead of 404.
                    throw new ArgumentOutOfRangeException("entityType");
            }
        }
    }
}
