/*
 * Wraps the version 2 web API: each method fills a relative route template, turns it into a full
 * address through the injected AddressHelper, and passes it to WebApiHelper, which sends JSON or
 * raw byte bodies and turns JSON replies back into typed results. The media upload is a two-call
 * sequence: the acquisition description is posted first, and the returned upload URL then receives
 * the raw bytes. Search filters are packed into an anonymous object that UrlEncoder flattens into
 * the query string. The raster attach path does not go through HTTP; it is routed to a static
 * delegate shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Evvovik.Api.Common.Client;
using Evvovik.Api.AppServices.V2.Types.Media;
using Evvovik.Api.AppServices.V2.Types.Metadata;
using Evvovik.Api.AppServices.V2.Types.Order;
using Evvovik.Api.AppServices.V2.Types.Patient;

namespace Evvovik.Api.AppServices.V2.Client
{
    public class ServiceFacade
    {
        private const string AcquireMediaUrl = "v2/media";
        /// <summary>
        /// Used for both loading and storing; the placeholders are the entity type's enum name, the
        /// anchor GUID in "D" form, then namespace and path; the query template differs only by its
        /// extra query segment.
        /// </summary>
        private const string MetadataUrlTemplate = "v2/{0}/{1}/metadata/{2}/{3}";
        private const string HasMetadataUrlTemplate = "v2/{0}/{1}/metadata/query/{2}/{3}";
        private const string GetAcquisitionInfoUrlTemplate = "v2/patient/{0}/media/{1}/acquisitionInfo";
        private const string SettingsUrlTemplate = "v2/settings/{0}";
        private const string GetPatientUrl = "v2/patient/{0}";
        private const string CreatePatientUrl = "v2/patient";
        private const string SearchPatientUrl = "v2/patient";
        private const string GetOrderUrl = "v2/order/{0}";
        private const string CreateOrderUrl = "v2/order";
        private const string UpdateOrderUrl = "v2/order/{0}";
        private const string SetOrderStateUrl = "v2/order/{0}/{1}";
        private readonly AddressHelper _addressHelper;
        private readonly PrivateStorageFacade _privateStorage;

        /// <summary>
        /// Static, so one assignment serves all instances; it must be set before
        /// AttachComputedRasterImage is called, otherwise invoking the null delegate throws
        /// NullReferenceException.
        /// </summary>
        public static AttachComputedRasterImageOverrideDelegate AttachComputedRasterImageOverride;

        public ServiceFacade(AddressHelper addressHelper)
        {
            _addressHelper = addressHelper;
            // The private storage facade resolves its addresses through the same AddressHelper as
            // this facade.
            _privateStorage = new PrivateStorageFacade(addressHelper);
        }

        public PrivateStorageFacade PrivateStorage => _privateStorage;

        /// <summary>
        /// Step one posts the description as JSON and receives an upload URL; step two posts the
        /// pixel bytes to that URL. The upload URL is used exactly as returned, without going
        /// through the AddressHelper.
        /// </summary>
        public RasterImageAcquiredInfo Acquire(RasterImageAcquisitionInfo rasterImageAcquisitionInfo, byte[] pixelData)
        {
            var uploadInfo = WebApiHelper.WebInvoke<RasterImageAcquisitionInfo, RasterImageUploadInfo>(rasterImageAcquisitionInfo, _addressHelper.GetCompleteUrl("v2/media/rasterimage"), "POST");
            return UploadMediaData<RasterImageAcquiredInfo>(uploadInfo.UploadUrl, pixelData);
        }

        public RasterImageAcquiredInfo AttachComputedRasterImage(Guid scanGuid, RasterImageAttachInfo rasterImageAcquisitionInfo, byte[] pixelData)
        {
            // No request is sent here; the whole result comes from the externally assigned
            // delegate.
            return AttachComputedRasterImageOverride(scanGuid, rasterImageAcquisitionInfo, pixelData);
        }

        public VolumeAcquiredInfo Acquire(VolumeAcquisitionInfo volumeAcquisitionInfo, byte[] volumeData)
        {
            var uploadInfo = WebApiHelper.WebInvoke<VolumeAcquisitionInfo, VolumeUploadInfo>(volumeAcquisitionInfo, _addressHelper.GetCompleteUrl("v2/media/volume"), "POST");
            return UploadMediaData<VolumeAcquiredInfo>(uploadInfo.UploadUrl, volumeData);
        }

        /// <summary>
        /// The byte array is wrapped in a MemoryStream, so its length becomes the request's content
        /// length.
        /// </summary>
        private T UploadMediaData<T>(string requestUriString, byte[] pixelData)
        {
            return WebApiHelper.UploadStream<T>(requestUriString, new MemoryStream(pixelData), "POST");
        }

        public Stream TryLoadMetadata(MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // Returns null rather than a stream when the server answers with a zero content
            // length.
            return WebApiHelper.TryDownloadStream(_addressHelper.GetCompleteUrl(string.Format(MetadataUrlTemplate, entityType, anchorGuid.ToString("D"), metadataNamespace, metadataPath)));
        }

        public bool HasMetadata(MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // A GET to the query route; the JSON body is read as a bool, and an empty body yields
            // false.
            return WebApiHelper.WebInvoke<bool>(_addressHelper.GetCompleteUrl(string.Format(HasMetadataUrlTemplate, entityType, anchorGuid.ToString("D"), metadataNamespace, metadataPath)));
        }

        /// <summary>
        /// The stream's Length is sent as the content length and its bytes are copied from the
        /// current position, so it should be seekable and positioned at its start; the response is
        /// closed unread.
        /// </summary>
        public void StoreMetadata(Stream metadataStream, MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            WebApiHelper.UploadStream(_addressHelper.GetCompleteUrl(string.Format(MetadataUrlTemplate, entityType, anchorGuid.ToString("D"), metadataNamespace, metadataPath)), metadataStream, "PUT");
        }

        public Stream TryLoadSettings(string key)
        {
            // The key is inserted verbatim as the last path segment, without escaping.
            return WebApiHelper.TryDownloadStream(_addressHelper.GetCompleteUrl(string.Format(SettingsUrlTemplate, key)));
        }

        public void SaveSettings(Stream metadataStream, string key)
        {
            WebApiHelper.UploadStream(_addressHelper.GetCompleteUrl(string.Format(SettingsUrlTemplate, key)), metadataStream, "PUT");
        }

        /// <summary>
        /// Returns null for HTTP 404 and rethrows every other failure. It can also return null when
        /// the server sends an empty body.
        /// </summary>
        public PatientInfo TryGetPatient(Guid patientGuid)
        {
            try
            {
                return WebApiHelper.WebInvoke<PatientInfo>(_addressHelper.GetCompleteUrl(string.Format(GetPatientUrl, patientGuid.ToString("D"))));
            }
            catch (System.Net.WebException webException)
            {
                // Non-protocol failures, such as connection or timeout errors, carry no HTTP
                // status and are passed on unchanged.
                if (webException.Status != WebExceptionStatus.ProtocolError)
                {
                    throw;
                }
                // Any HTTP status other than 404 is a real error and is rethrown.
                if (((HttpWebResponse)webException.Response).StatusCode != HttpStatusCode.NotFound)
                {
                    throw;
                }
            }
            return null;
        }

        public PatientInfo CreatePatient(PatientInfoCreate patientInfoCreate)
        {
            // Creation uses PUT here, whereas orders are created with POST.
            return WebApiHelper.WebInvoke<PatientInfoCreate, PatientInfo>(patientInfoCreate, _addressHelper.GetCompleteUrl(CreatePatientUrl), WebRequestMethods.Http.Put);
        }

        public PatientList SearchPatient(int pageSize,
                                         int pageIndex,
                                         string firstName = null,
                                         string lastName = null,
                                         DateTime? dateOfBirth = null,
                                         DateTime? dateOfLastMedia = null,
                                         string cardId = null,
                                         string orderBy = null,
                                         SearchOrder orderDirection = SearchOrder.asc,
                                         SearchMode searchMode = SearchMode.strict)
        {
            // Counts and enums are pre-converted to strings. Null filters are dropped by
            // UrlEncoder, so only supplied criteria reach the query. Wildcard is always sent as
            // "true". For example, pageSize 20, pageIndex 0 and lastName "Smith" give pairs like
            // PageSize=20, PageIndex=0, OrderDirection=asc, SearchMode=strict, Wildcard=true,
            // LastName=Smith. Dates are sent in round-trip "O" format.
            var searchParams = new
                               {
                                   PageSize = pageSize.ToString(), 
                                   PageIndex = pageIndex.ToString(), 
                                   OrderDirection = orderDirection.ToString(), 
                                   SearchMode = searchMode.ToString(),
                                   Wildcard = "true",
                                   FirstName = firstName,
                                   LastName = lastName,
                                   DateOfBirth = dateOfBirth.HasValue ? (DateTime?)dateOfBirth.Value : null,
                                   DateOfLastMedia = dateOfLastMedia.HasValue ? (DateTime?)dateOfLastMedia.Value : null,
                                   CardId = cardId,
                                   OrderBy = orderBy
                               };

            // No parameter name is passed, so the query keys are the bare property names, with no
            // dotted prefix.
            return WebApiHelper.WebInvoke<PatientList>(url: _addressHelper.GetCompleteUrl(SearchPatientUrl), 
                                                       verb: WebRequestMethods.Http.Get, 
                                                       urlEncodedParams: searchParams);
        }

        public IEnumerable<MediaInfo> GetMediaForPatient(PatientInfo patient)
        {
            // The media list URL taken from the patient record is requested directly, without
            // AddressHelper resolution.
            return WebApiHelper.WebInvoke<MediaInfo[]>(patient.MediaListUrl);
        }

        public AccumulatedAcquisitionInfo GetAcquisitionInfoFor(Guid patientGuid, Guid mediaGuid)
        {
            return WebApiHelper.WebInvoke<AccumulatedAcquisitionInfo>(_addressHelper.GetCompleteUrl(string.Format(GetAcquisitionInfoUrlTemplate, patientGuid.ToString("D"), mediaGuid.ToString("D"))));
        }

        public OrderInfo GetOrder(Guid orderId)
        {
            return WebApiHelper.WebInvoke<OrderInfo>(_addressHelper.GetCompleteUrl(string.Format(GetOrderUrl, orderId.ToString("D"))), WebRequestMethods.Http.Get);
        }

        public OrderInfo CreateOrder(OrderCreateInfo orderCreateInfo)
        {
            return WebApiHelper.WebInvoke<OrderCreateInfo, OrderInfo>(orderCreateInfo, _addressHelper.GetCompleteUrl(CreateOrderUrl), WebRequestMethods.Http.Post);
        }

        public OrderInfo UpdateOrder(Guid orderId, OrderUpdateInfo orderUpdateInfo)
        {
            var requestUrl = _addressHelper.GetCompleteUrl(string.Format(UpdateOrderUrl, orderId.ToString("D")));
            return WebApiHelper.WebInvoke<OrderUpdateInfo, OrderInfo>(orderUpdateInfo, requestUrl, WebRequestMethods.Http.Post);
        }

        public OrderInfo SetOrderState(Guid orderId, OrderState state)
        {
            // The state is formatted by its enum name into the last path segment.
            var requestUrl = _addressHelper.GetCompleteUrl(string.Format(SetOrderStateUrl, orderId.ToString("D"), state));
            // The empty object serializes to "{}", so the POST carries a minimal JSON body; the
            // state change is expressed by the URL alone.
            return WebApiHelper.WebInvoke<object, OrderInfo>(new object(), requestUrl, WebRequestMethods.Http.Post);
        }

        /// <summary>
        /// Signature that the static override must match; it receives the scan GUID, the attach
        /// description and the pixel bytes.
        /// </summary>
        public delegate RasterImageAcquiredInfo AttachComputedRasterImageOverrideDelegate(Guid scanGuid, RasterImageAttachInfo rasterImageAcquisitionInfo, byte[] pixelData);
    }
}
