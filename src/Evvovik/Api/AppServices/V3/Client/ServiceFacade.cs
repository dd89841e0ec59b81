/*
 * Typed calls for devices, media, packages, viewsets, patients and orders of the v3 web API. Each
 * method fills a relative route template, makes it absolute through the AddressHelper given at
 * construction, and passes it to WebApiHelper, which sends JSON or raw bytes and deserializes the
 * reply. The facade holds no other state. Acquire and GetMediaForPatient also follow URLs that the
 * server returned earlier.
 */
namespace Evvovik.Api.AppServices.V3.Client {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    using Evvovik.Api.AppServices.V3.Types.Device;
    using Evvovik.Api.AppServices.V3.Types.Media;
    using Evvovik.Api.AppServices.V3.Types.Order;
    using Evvovik.Api.AppServices.V3.Types.Patient;
    using Evvovik.Api.AppServices.V3.Types.PackageDeployment;
    using Evvovik.Api.Common.Client;

    public class ServiceFacade {
        private readonly AddressHelper _addressHelper;

        // Urls
        private const string AcquireMediaUrl = "v3/media";
        /// <summary>
        /// Templates with {0} and {1} are filled by string.Format. GUIDs are passed as
        /// ToString("D"), the hyphenated 36-character form, so v3/order/{0} becomes v3/order/
        /// followed by that GUID.
        /// </summary>
        private const string UpdateRasterImageUrl = "v3/media/rasterImage/{0}/data";
        private const string GetDevicesUrl = "v3/deviceRegistration";
        private const string GetViewsetTemplatesUrl = "v3/viewset";
        private const string GetViewsetInstanceUrl = "v3/viewset/{0}";
        private const string CreateViewsetInstanceUrl = "v3/viewset?patient={0}";
        private const string UpdateViewsetInstanceUrl = "v3/viewset/{0}";
        private const string DeleteViewsetInstanceUrl = "v3/viewset/{0}";
        private const string GetAcquisitionInfoUrlTemplate = "v3/patient/{0}/media/{1}/acquisitionInfo";
        private const string GetPatientUrl = "v3/patient/{0}";
        private const string CreatePatientUrl = "v3/patient";
        private const string SearchPatientUrl = "v3/patient";
        private const string GetOrderUrl = "v3/order/{0}";
        private const string CreateOrderUrl = "v3/order";
        private const string UpdateOrderUrl = "v3/order/{0}";
        private const string SetOrderStateUrl = "v3/order/{0}/{1}";
        private const string UploadPackageUrl = "v3/package/{0}";
        private const string GetAllPackagesUrl = "v3/package";
        private const string ReplacePreviewImageUrl = "v3/media/rasterImage/{0}/replacepreview";

        public ServiceFacade(AddressHelper addressHelper) {
            _addressHelper = addressHelper;
        }

        /// <summary>
        /// Sends the registration info as a JSON POST body. With WebApiHelper.Nothing as the result
        /// type, an empty reply comes back as null, and it is discarded.
        /// </summary>
        public void RegisterOrUpdateDevice(DeviceRegistrationInfo deviceRegistrationInfo) {
            WebApiHelper.WebInvoke<DeviceRegistrationInfo, WebApiHelper.Nothing>(deviceRegistrationInfo,
                _addressHelper.GetCompleteUrl(GetDevicesUrl), "POST");
        }

        /// <summary>
        /// Uses the same route as registration, but with DELETE and no body. The anonymous object
        /// becomes the query string, giving v3/deviceRegistration?deviceId= followed by the
        /// URL-encoded uid.
        /// </summary>
        public void UnregisterDevice(string deviceUid) {
            WebApiHelper.WebInvoke(_addressHelper.GetCompleteUrl(GetDevicesUrl), "DELETE",
                new {
                    deviceId = deviceUid
                });
        }

        /// <summary>
        /// Plain GET on the registration route. An empty reply body yields null rather than an
        /// empty sequence.
        /// </summary>
        public IEnumerable<RegisteredDeviceInfo> GetDevices() {
            return
                WebApiHelper
                    .WebInvoke<IEnumerable<RegisteredDeviceInfo>>(_addressHelper.GetCompleteUrl(GetDevicesUrl));
        }

        /// <summary>
        /// Upload in two steps: the acquisition metadata is POSTed first, and the server's reply
        /// supplies the UploadUrl to which the raw pixel bytes are then POSTed.
        /// </summary>
        public RasterImageAcquiredInfo Acquire(RasterImageAcquisitionInfo rasterImageAcquisitionInfo,
                                               byte[] pixelData) {
            var rasterImageUploadInfo =
                WebApiHelper.WebInvoke<RasterImageAcquisitionInfo, RasterImageUploadInfo>(rasterImageAcquisitionInfo,
                    _addressHelper.GetCompleteUrl("v3/media/rasterimage"), "POST");

            // UploadUrl is used as returned, without AddressHelper, so it is expected to be
            // absolute. The reply to this second request is what the caller gets.
            return UploadMediaData<RasterImageAcquiredInfo>(rasterImageUploadInfo.UploadUrl, pixelData);
        }

        private T UploadMediaData<T>(string requestUriString, byte[] pixelData) {
            // Wrapping the array in a MemoryStream gives a known Length. WebApiHelper needs that
            // length for Content-Length because it sends without write buffering.
            return WebApiHelper.UploadStream<T>(requestUriString, new MemoryStream(pixelData), "POST");
        }

        /// <summary>
        /// Streams the package with PUT to v3/package/{name}. WebApiHelper reads
        /// packageGZipStream.Length for Content-Length and copies from the stream's current
        /// position, so the stream must support Length.
        /// </summary>
        public void UploadPackage(string packageName, Stream packageGZipStream) {
            WebApiHelper.UploadStream<WebApiHelper.Nothing>(
                _addressHelper.GetCompleteUrl(string.Format(UploadPackageUrl, packageName)), packageGZipStream, "PUT");
        }
        public void DeletePackage(string packageName) {
            WebApiHelper.WebInvoke<WebApiHelper.Nothing>(
                _addressHelper.GetCompleteUrl(string.Format(UploadPackageUrl, packageName)), "DELETE");
        }
        public IEnumerable<PackageInfo> GetAllPackages() {
            return WebApiHelper.WebInvoke<PackageInfo[]>(
                _addressHelper.GetCompleteUrl(string.Format(GetAllPackagesUrl)));
        }

        public MemoryStream GetPackageStream(string packageName) {
            var stream = WebApiHelper.TryDownloadStream(_addressHelper.GetCompleteUrl(string.Format(UploadPackageUrl, packageName)));
            // The whole download is copied into memory and rewound to position 0, so the caller
            // reads it from the start.
            var result = new MemoryStream();
            stream.CopyTo(result);
            result.Position = 0;
            return result;
        }

        public IEnumerable<ViewsetTemplateInfo> GetViewsetTemplates(string resourceCulture = null) {
            // The optional culture is appended without encoding after the full URL, e.g. "de-DE"
            // gives .../v3/viewset?resourceCulture=de-DE. A null culture leaves the URL bare.
            return WebApiHelper.WebInvoke<ViewsetTemplateInfo[]>(string.Concat(_addressHelper.GetCompleteUrl(GetViewsetTemplatesUrl), (resourceCulture == null ? "" : "?resourceCulture=" + resourceCulture)));
        }

        public ViewsetInstanceInfo GetViewsetInstance(Guid viewsetId, string resourceCulture = null) {
            return WebApiHelper.WebInvoke<ViewsetInstanceInfo>(string.Concat(_addressHelper.GetCompleteUrl(string.Format(GetViewsetInstanceUrl, viewsetId.ToString("D"))), (resourceCulture == null ? "" : "?resourceCulture=" + resourceCulture)));
        }

        public Guid CreateViewsetInstance(ViewsetInstanceCreationInfo viewsetInstance)
        {
            // The patient id goes into the query (v3/viewset?patient=<id>), while the whole
            // creation info is the JSON PUT body. The reply is deserialized as the new viewset's
            // Guid, and an empty reply yields Guid.Empty.
            return WebApiHelper.WebInvoke<ViewsetInstanceCreationInfo, Guid>(viewsetInstance,
                _addressHelper.GetCompleteUrl(string.Format(CreateViewsetInstanceUrl, viewsetInstance.PatientId.ToString("D"))), "PUT");
        }

        public void UpdateViewsetInstance(Guid viewsetId, ViewsetInstanceUpdateInfo viewsetInstance) {
            // PUT to the same v3/viewset/{id} route that is used for reading and deleting. The
            // reply is ignored.
            WebApiHelper.WebInvoke<ViewsetInstanceUpdateInfo, WebApiHelper.Nothing>(viewsetInstance, _addressHelper.GetCompleteUrl(string.Format(GetViewsetInstanceUrl, viewsetId.ToString("D"))), "PUT");
        }

        public void DeleteViewsetInstance(Guid viewsetId) {
            WebApiHelper.WebInvoke<WebApiHelper.Nothing>(_addressHelper.GetCompleteUrl(string.Format(GetViewsetInstanceUrl, viewsetId.ToString("D"))), "DELETE");
        }

        public PatientInfo TryGetPatient(Guid patientGuid) {
            try {
                return
                    WebApiHelper
                        .WebInvoke<PatientInfo>(_addressHelper.GetCompleteUrl(string.Format(GetPatientUrl,
                            patientGuid.ToString("D"))));
            } catch (WebException ex) {
                // Only a reply with status 404 turns into null. ProtocolError means the server
                // answered with an error status, so ex.Response holds an HttpWebResponse.
                // Connection failures, timeouts and any other status are rethrown.
                if (ex.Status != WebExceptionStatus.ProtocolError)
                    throw;

                var logRecordResponse = (HttpWebResponse)ex.Response;
                if (logRecordResponse.StatusCode != HttpStatusCode.NotFound)
                    throw;

                return null;
            }
        }

        public PatientInfo CreatePatient(PatientInfoCreate patientInfoCreate) {
            return WebApiHelper.WebInvoke<PatientInfoCreate, PatientInfo>(patientInfoCreate,
                _addressHelper.GetCompleteUrl(CreatePatientUrl), "PUT");
        }

        public PatientList SearchPatient(int pageSize, int pageIndex, string firstName = null, string lastName = null, DateTime? dateOfBirth = null, DateTime? dateOfLastMedia = null, string cardId = null, string orderBy = null, SearchOrder orderDirection = SearchOrder.Ascending, SearchMode searchMode = SearchMode.All) {
            // Each property of this object becomes an unprefixed query parameter named after it.
            // Null names, card id and order field are left out, and dates are written in the
            // round-trip "O" form. For example, pageSize 20 gives PageSize=20, and SearchLike=true
            // is always sent.
            var urlEncodedParams = new {
                PageSize = pageSize.ToString(),
                PageIndex = pageIndex.ToString(),
                OrderDirection = orderDirection.ToString(),
                SearchMode = searchMode.ToString(),
                SearchLike = "true",
                FirstName = firstName,
                LastName = lastName,
                DateOfBirth = dateOfBirth,
                DateOfLastMedia = dateOfLastMedia,
                CardId = cardId,
                OrderBy = orderBy
            };
            // GET is the default verb, so the criteria travel only in the query string.
            return WebApiHelper.WebInvoke<PatientList>(_addressHelper.GetCompleteUrl(SearchPatientUrl), urlEncodedParams: urlEncodedParams);
        }

        public IEnumerable<MediaInfo> GetMediaForPatient(PatientInfo patient) {
            // Follows the MediaListUrl from the patient record as it is, without the base address.
            return WebApiHelper.WebInvoke<MediaInfo[]>(patient.MediaListUrl);
        }

        public AccumulatedAcquisitionInfo GetAcquisitionInfoFor(Guid patientGuid, Guid mediaGuid) {
            return WebApiHelper.WebInvoke<AccumulatedAcquisitionInfo>(_addressHelper.GetCompleteUrl(string.Format(GetAcquisitionInfoUrlTemplate, patientGuid.ToString("D"), mediaGuid.ToString("D"))));
        }

        public void UpdateRasterImage(Guid mediaId, RasterImageUpdateInfo updateInfo) {
            WebApiHelper.WebInvoke<RasterImageUpdateInfo, WebApiHelper.Nothing>(updateInfo,
                _addressHelper.GetCompleteUrl(string.Format(UpdateRasterImageUrl, mediaId.ToString("D"))), "POST");
        }

        public void ReplacePreviewImage(Guid mediaGuid, PreviewImageUpdateInfo previewImageUpdateInfo) {
            // string.Format writes the Guid without an explicit format, which for Guid is the same
            // hyphenated "D" form used elsewhere.
            WebApiHelper.WebInvoke<PreviewImageUpdateInfo, WebApiHelper.Nothing>(previewImageUpdateInfo,
                _addressHelper.GetCompleteUrl(string.Format(ReplacePreviewImageUrl, mediaGuid)), "POST");
        }

        public OrderInfo GetOrder(Guid orderId) {
            return WebApiHelper.WebInvoke<OrderInfo>(_addressHelper.GetCompleteUrl(string.Format(GetOrderUrl, orderId.ToString("D"))));
        }

        public OrderInfo CreateOrder(OrderCreateInfo orderCreateInfo) {
            // Uses POST, unlike patient creation, which uses PUT. The created order is read from
            // the reply body.
            return WebApiHelper.WebInvoke<OrderCreateInfo, OrderInfo>(orderCreateInfo, _addressHelper.GetCompleteUrl(CreateOrderUrl), "POST");
        }

        public OrderInfo UpdateOrder(Guid orderId, OrderUpdateInfo orderUpdateInfo) {
            var url = _addressHelper.GetCompleteUrl(string.Format(GetOrderUrl, orderId.ToString("D")));
            return WebApiHelper.WebInvoke<OrderUpdateInfo, OrderInfo>(orderUpdateInfo, url, "POST");
        }

        public OrderInfo SetOrderState(Guid orderId, OrderState state) {
            // string.Format writes the enum state into the path by its name. A bare object
            // serializes to "{}", so a 2-byte JSON body is posted.
            var url = _addressHelper.GetCompleteUrl(string.Format(SetOrderStateUrl, orderId.ToString("D"), state));
            // parameters cannot be null!
            return WebApiHelper.WebInvoke<object, OrderInfo>(new object(), url, "POST");
        }
    }
}
