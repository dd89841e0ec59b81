/*
 * Serves the v3 Web API for media: it creates raster images and volumes, attaches computed raster
 * images to a scan, updates stored media and reads them back. Each upload takes two requests. The
 * first POST stores the JSON metadata as header.json under a fresh guid token in the acquisition
 * temp directory and returns an upload URL that holds the token. The second POST to that URL reads
 * the header back, reads the binary body, builds and saves the media tree, links an order, sends a
 * notification and returns a summary read back through the summary gateway. The update endpoints
 * lock the media's root node, change the model, save the tree and then release the lease. The read
 * endpoints find a summary container by guid and hash, check the patient assignment and stream a
 * preview, an exported bitmap or a volume; every URL they return starts from the address
 * resolver's base address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using Evvovik.Api.AppServices.V3.Patients;
using Evvovik.Api.AppServices.V3.Types;
using Evvovik.Api.AppServices.V3.Types.Helper;
using Evvovik.Api.AppServices.V3.Types.Media;
using Evvovik.Api.AppServicesTools;
using Evvovik.Api.AppServicesTools.Framework;
using Evvovik.MediaStorage;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Order;
using FenterixJawFormEnum = VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum;
using FenterixTempleWidthEnum = VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum;
using JawFormEnum = Evvovik.Api.AppServices.V3.Types.Media.JawFormEnum;
using TempleWidthEnum = Evvovik.Api.AppServices.V3.Types.Media.TempleWidthEnum;
using VolumeHeader = Evvovik.Api.AppServices.V3.Types.Media.VolumeHeader;

namespace Evvovik.Api.AppServices.V3.Media
{
    /// <summary>
    /// Every route below is prefixed with v3, so media/rasterimage is served at
    /// v3/media/rasterimage. GetMediaUploadUrl, GetMediaUrl and ToMediaInfo hard-code the same /v3/
    /// segment when they build URLs, so the prefix and those format strings must change together.
    /// </summary>
    [RoutePrefix("v3")]
    public class V3MediaServiceFacade : ApiController
    {
        /// <summary>
        /// Path segment that GetMediaUploadUrl puts between media/ and the token. It must match the
        /// literal in the rasterimage upload routes, or the returned URL reaches no action.
        /// </summary>
        private const string RasterImageUploadType = "rasterimage";
        /// <summary>
        /// Same role for volumes: it must match the media/volume/{token} route of UploadVolumeData.
        /// </summary>
        private const string VolumeUploadType = "volume";
        private readonly IPatientManager _patientManager;
        private readonly PatientConverter _patientConverter;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IMediaFactory _mediaFactory;
        private readonly IMediaShare _mediaShare;
        private readonly IOrderManager _orderManager;
        private readonly INotificationSender _notificationSender;
        /// <summary>
        /// UploadVolumeData runs DoSaveVolume through this queue's Encode and blocks on the task's
        /// Result until the new volume guid comes back.
        /// </summary>
        private readonly VolumeEncoderQueue _volumeEncoderQueue;
        private readonly IMediaLockHelper _mediaLockHelper;
        /// <summary>
        /// Used after each save to reload summaries by media guid or patient guid; every response
        /// summary and every container lookup goes through it.
        /// </summary>
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        /// <summary>
        /// Turns a summary set into typed containers (raster image, computed raster image, volume),
        /// which the actions filter with OfType and match by guid or hash.
        /// </summary>
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IFindingDataService _findingDataService;
        private readonly IPatientDataService _patientDataService;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        /// <summary>
        /// Loads the stored preview image chunk by its path in DoGet when a preview is requested.
        /// </summary>
        private readonly IChunkService _chunkService;
        /// <summary>
        /// Looked up with a file extension key such as ".png" in DoExportImage; the result is cast
        /// to a raster image exporter.
        /// </summary>
        private readonly IExporterLocator _exporterLocator;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Supplies the base address for every URL this controller hands out, both upload URLs and
        /// media URLs.
        /// </summary>
        private readonly IWebApiAddressResolver _addressResolver;
        /// <summary>
        /// Returns the acquisition info source of a stored model, or null when none is found, which
        /// GetDisplayInfo and GetAcquisitionInfo turn into NotSupported.
        /// </summary>
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;
        private readonly ILogger _logger;
        private readonly IVolumeHeaderDataGateway _volumeHeaderDataGateway;
        private readonly IMediaLoaderService _mediaLoader;

        /// <summary>
        /// Uploads and stores a rasterimage (scan + action + rasterimage).
        /// </summary>
        /// <param name="rasterImageAcquisitionInfo">Acquisition information.</param>
        /// <response code="200">Uploads the actual data of the raster image (POST).</response>
        /// <response code="400">One or more arguments are invalid.</response>
        /// <response code="500">An unexpected error occurred - see message.</response>
        [HttpPost]
        [Route("media/rasterimage")]
        [ActionName("CreateRasterImage")]
        public RasterImageUploadInfo CreateRasterImage(RasterImageAcquisitionInfo rasterImageAcquisitionInfo)
        {
            // Assert runs first, so the temp header is written only once it returns.
            rasterImageAcquisitionInfo.Assert();
            // The whole acquisition info object is serialized to header.json under a new guid
            // token; UploadRasterImageData(string) finds it again by that token.
            var tmpGuid = WriteTmpAcquisition(rasterImageAcquisitionInfo);
            // The URL has the form {base}/v3/media/rasterimage/{token}, which is the route of the
            // matching upload action below.
            return new RasterImageUploadInfo
            {
                UploadUrl = GetMediaUploadUrl(tmpGuid, RasterImageUploadType)
            };
        }

        /// <summary>
        /// Second step of the raster image handshake: the request body carries the image bytes, and
        /// the token selects the header stored by CreateRasterImage. The new scan and raster image
        /// are saved as one tree, an order is attached and driven to Completed, and the saved
        /// summary is returned.
        /// </summary>
        [HttpPost]
        [Route("media/rasterimage/{token}")]
        [ActionName("UploadRasterImage")]
        [ResponseType(typeof (RasterImageAcquiredInfo))]
        public async Task<IHttpActionResult> UploadRasterImageData(string token)
        {
            // Throws BadRequest when the token is not a D-format guid or no header file exists for
            // it.
            var info = GetTmpAcquisitionData<RasterImageAcquisitionInfo>(token);
            // Exactly one of Patient and MediaStoragePathWhenNoPatientIsGiven must be set; both
            // set or neither set throws before anything else runs.
            EnsurePatientOrPathAreGiven(info);
            IPatientModel patient = null;
            // Without a storage path the patient must exist: NotFound is returned before the body
            // is read, so a bad patient never costs the upload.
            if (string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
            {
                // Null when the id is missing or the patient data service has no record for it.
                patient = TryGetPatient(info.Patient);
                if (patient == null)
                {
                    return NotFound();
                }
            }

            // The body is read only after the checks above, so a rejected request leaves the
            // binary content unread.
            var imageData = await this.ReadBinaryContent();

            // The image descriptor and scan descriptor are both looked up by the logical names in
            // the request. The new models are created from the resolved descriptors' logical
            // names, and the raster image becomes a child of the scan.
            var imageDescriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(info.ImageDescriptor);
            var rasterImageModel = _mediaFactory.CreateMediaModel<IRasterImageModel>(imageDescriptorModel.LogicalName);
            var scanDescriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(info.ScanDescriptor);
            var scanModel = _mediaFactory.CreateMediaModel<IScanModel>(scanDescriptorModel.LogicalName);
            ((INewMediaBaseModel) scanModel).AddChild(rasterImageModel);
            // One AcquisitionInfoS42 gathers values from several parts of the request. General
            // info and orientation marker are always mapped; auto correction, processing hints and
            // exposure quality are optional and skipped when null.
            var acquisitionInfo = new AcquisitionInfoS42();
            info.GeneralAcquisitionInfo.MapValuesTo(acquisitionInfo);
            info.OrientationMarker.MapValuesTo(acquisitionInfo);
            info.AutoCorrAcquisitionInfo?.MapValuesTo(acquisitionInfo);
            info.ImageProcessingHints?.MapValuesTo(acquisitionInfo);
            info.ExposureQuality?.MapValuesTo(acquisitionInfo);
            // Import receives the raw bytes, the header converted with ToFenterix and the
            // collected acquisition info, all in one call.
            rasterImageModel.Import(imageData, info.ImageHeader.ToFenterix(), new AcquisitionInfoSource(acquisitionInfo));
            // The requested regions are filtered and then built into a region collection; the same
            // value is later passed as the child order's anatomy.
            var anatomicRegions = VelnoLin.Tools.Types.ClassicRegionCollection.Build(AnatomicRegionFilter.FilterAnatomicRegions(info.AnatomicRegions));
            rasterImageModel.ClassicRegions = anatomicRegions;
            // Marks this image as the scan's original acquisition; AttachComputedRasterImage later
            // requires exactly one such initial child under the scan.
            rasterImageModel.IsInitial = true;

            // Same test as the earlier patient lookup, so patient is non-null in this branch and
            // null in the else branch.
            if (string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
            {
                rasterImageModel.RootNode.SetPatient(patient);
            }
            else
            {
                rasterImageModel.RootNode.ConfirmMediaHasNoPatient(info.MediaStoragePathWhenNoPatientIsGiven);
            }

            // The child order is created with the scan's root and the ImageDescriptor descriptor
            // (imageDescriptorModel). It is null when info.OrderId is null. Setting state on a null
            // order only logs a warning through TrySetOrderModel.
            var order = CreateChildOrderForMedia(info.OrderId, scanModel.RootNode, imageDescriptorModel,  anatomicRegions);
            // The order moves through Accepted and then InProgress before the tree is saved.
            // Completed is set only after the saved media can be read back as a summary.
            TrySetOrderModel(order, OrderState.Accepted);
            TrySetOrderModel(order, OrderState.InProgress);
            // The order is fetched again only for its RequestingStation; with no OrderId the
            // station is an empty string.
            var realOrder = TryGetOrder(info.OrderId);
            var requestingStation = realOrder != null ? realOrder.RequestingStation : string.Empty;

            // Saving from the root persists the scan and the raster image together; the summary
            // lookup below depends on this save having happened.
            rasterImageModel.RootNode.SaveTree();
            // The new guid is always reported as acquired, but it appears in the billing list only
            // when IsBillingRelevant is set; the last argument is true when WasTriggeredByUser is
            // false.
            _notificationSender.Inform(new AcquisitionFinishedNotification(new[] {rasterImageModel.Guid},
                info.IsBillingRelevant ? new[] {rasterImageModel.Guid} : new Guid[0], Guid.Empty, requestingStation,
                !info.WasTriggeredByUser));

            // Single() requires exactly one raster image container in the freshly saved summary
            // set that matches the new guid. Zero or several matches throw, and the order is then
            // left at InProgress.
            var container =
                _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(rasterImageModel.Guid))
                    .ToList().OfType<IRasterImageContainer>().Single(
                        imageContainer => imageContainer.RasterImage.Guid == rasterImageModel.Guid);

            // Reached only after the container was found; a failure to set the state is logged by
            // TrySetOrderModel and does not fail the request.
            TrySetOrderModel(order, OrderState.Completed);

            // PatientInfo is null in the path-only case; otherwise GetPatient reads the patient
            // DTO again and throws NotFound if it has disappeared since the lookup above.
            return this.Ok(new RasterImageAcquiredInfo
            {
                PatientInfo = patient == null
                    ? null
                    : _patientConverter.ToAppServiceDto(GetPatient(patient.Guid), Request),
                RasterImageSummary = ToMediaInfo(patient?.Guid, container),
                ScanGuid = container.TryGetScan().Guid
            });
        }

        /// <summary>
        /// A path counts as given only when it is not null or whitespace. Patient 'p' with path 'x'
        /// throws, and so does no patient with path '  '; only one of the two passes.
        /// </summary>
        private static void EnsurePatientOrPathAreGiven(RasterImageAcquisitionInfo info)
        {
            if ((info.Patient.HasValue && !string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
                || (!info.Patient.HasValue && string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven)))
            {
                throw new Exception("Patient or MediaStoragePathWhenNoPatientIsGiven must be given (XOR).");
            }
        }

        /// <summary>
        /// Uploads and stores a rasterimage (child of existing media).
        /// </summary>
        /// <param name="scanGuid">Guid of scan.</param>
        /// <param name="rasterImageAttachInfo">Attach informations.</param>
        /// <response code="200">Uploads the actual data of the raster image (POST).</response>
        /// <response code="400">One or more arguments are invalid.</response>
        /// <response code="500">An unexpected error occurred - see message.</response>
        [HttpPost]
        [Route("media/{scanGuid}/rasterimage")]
        [ActionName("AttachComputedRasterImage")]
        public RasterImageUploadInfo AttachComputedRasterImage(Guid scanGuid, RasterImageAttachInfo rasterImageAttachInfo)
        {
            // Assert runs before the header is written, so the returned token always refers to a
            // stored header.
            rasterImageAttachInfo.Assert();
            // The attach info is stored under its own token; the scan guid is not part of the
            // header, only of the URL.
            var tmpGuid = WriteTmpAcquisition(rasterImageAttachInfo);
            // The URL has the form {base}/v3/media/{scanGuid:D}/rasterimage/{token}, which matches
            // the attach upload route.
            return new RasterImageUploadInfo
            {
                UploadUrl = GetMediaUploadUrl(scanGuid, tmpGuid, RasterImageUploadType)
            };
        }

        /// <summary>
        /// Second step of attaching: it loads the scan's tree, adds a non-initial raster image that
        /// copies the initial image's descriptor, inserts it, refreshes its preview, sends a
        /// notification and returns the computed image summary.
        /// </summary>
        [HttpPost]
        [Route("media/{scanGuid}/rasterimage/{token}")]
        [ActionName("UploadRasterImage")]
        [ResponseType(typeof (RasterImageAcquiredInfo))]
        public async Task<IHttpActionResult> UploadRasterImageData(Guid scanGuid, string token)
        {
            // Same token rules as the other uploads: a malformed or unknown token gives
            // BadRequest.
            var info = GetTmpAcquisitionData<RasterImageAttachInfo>(token);
            var imageData = await this.ReadBinaryContent();

            // LoadTree is needed so that GetAllChildrenModels sees the children that already exist
            // under the scan.
            var scanModel = _mediaManager.LoadTree(_mediaManager.GetMediaModel<IScanModel>(scanGuid));

            var allChildren = scanModel.GetAllChildrenModels().ToList();
            // Any child that is not a raster image aborts. An empty child list passes this test,
            // but it then fails the next one because no child is initial.
            if (!allChildren.All(it => it is IRasterImageModel))
            {
                throw new Exception("Cannot attach a computed image - not all children are raster images.");
            }

            // For example, a scan with one initial and two computed images passes; a scan with two
            // initial images, or none, throws.
            var initialCount = allChildren.Count(it => it.IsInitial);
            if (initialCount != 1)
            {
                throw new Exception("Cannot attach a computed image - exactly one initial images is required.");
            }
            // Single cannot fail here because of the count check; the initial image provides the
            // descriptor for the computed one.
            var initialImageModel = allChildren.OfType<IRasterImageModel>().Single( it => it.IsInitial);

            var newRasterImageModel = _mediaFactory.CreateMediaModel<IRasterImageModel>(initialImageModel.MediaDescriptor.LogicalName);
            // Name and creation time come from the attach info, and IsInitial is false so the
            // count check above still sees one initial image next time.
            newRasterImageModel.IsInitial = false;
            newRasterImageModel.Name = info.MediaName;
            newRasterImageModel.CreationTimeStamp = info.CreationTime;
            ((INewMediaBaseModel) scanModel).AddChild(newRasterImageModel);

            // Only general info, orientation marker and the optional auto correction info are
            // mapped here; the hints and exposure quality of the acquisition path are not taken
            // from the attach info.
            var acquisitionInfo = new AcquisitionInfoS42();
            info.GeneralAcquisitionInfo.MapValuesTo(acquisitionInfo);
            info.OrientationMarker.MapValuesTo(acquisitionInfo);
            if (info.AutoCorrAcquisitionInfo != null)
            {
                info.AutoCorrAcquisitionInfo.MapValuesTo(acquisitionInfo);
            }

            // The header is built directly from width, height and the pixel format converted with
            // ToWpfPixelFormat; the last two header arguments are null.
            newRasterImageModel.Import(
                imageData,
                new RasterImageHeader(info.ImageHeader.PixelWidth, info.ImageHeader.PixelHeight, info.ImageHeader.PixelFormat.ToWpfPixelFormat(), null, null),
                new AcquisitionInfoSource(acquisitionInfo));

            ((INewMediaBaseModel) newRasterImageModel).Insert();
            // The new child is inserted on its own rather than through SaveTree, and its preview
            // image is created or refreshed after the insert.
            newRasterImageModel.CreateOrRefreshPreviewImage();
            
            // The requesting station comes from the attach info instead of an order, and no
            // billing list is passed.
            _notificationSender.Inform(new ImportFinishedNotification(
                new[] { newRasterImageModel.Guid }, 
                Guid.Empty,
                info.RequestingStationName, 
                info.WasTriggeredByUser));

            // Single requires exactly one computed raster image container for the new guid in the
            // reloaded summary set; zero or several matches throw.
            var container =
                _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(newRasterImageModel.Guid))
                    .ToList().OfType<IComputedRasterImageContainer>().Single(
                        computedRasterImageContainer => computedRasterImageContainer.RasterImage.Guid == newRasterImageModel.Guid
                    );

            // A scan stored under a path only has no patient; the patient info is then null.
            var patientGuid = scanModel.RootNode.Patient?.Guid;
            // The container is cast to IRasterImageContainer to reach TryGetScan, which gives the
            // guid of the scan the image was attached to.
            return this.Ok(new RasterImageAcquiredInfo
            {
                PatientInfo = patientGuid == null ? null : _patientConverter.ToAppServiceDto(_patientDataService.GetByGuid(patientGuid.Value), Request),
                RasterImageSummary = ToMediaInfo(patientGuid, container),
                ScanGuid = ((IRasterImageContainer) container).TryGetScan().Guid
            });
        }

        /// <summary>
        /// Creates a volume (scan + action + volume).
        /// </summary>
        /// <param name="volumeAcquisitionInfo">Acquisition informations about the volume.</param>
        /// <response code="200">Uploads the actual data of the volume (POST).</response>
        /// <response code="400">One ore more arguments are invalid.</response>
        /// <response code="500">An unexpected error occurred - see message.</response>
        [HttpPost]
        [Route("media/volume")]
        [ActionName("CreateVolume")]
        public VolumeUploadInfo CreateVolume(VolumeAcquisitionInfo volumeAcquisitionInfo)
        {
            // The volume info is written to the temp header as received; the token and URL follow
            // the raster image scheme with the volume segment.
            var tmpGuid = WriteTmpAcquisition(volumeAcquisitionInfo);
            return new VolumeUploadInfo
            {
                UploadUrl = GetMediaUploadUrl(tmpGuid, VolumeUploadType)
            };
        }

        /// <summary>
        /// Stores a volume using V3 services.
        /// </summary>
        /// <param name="token">Stores the data</param>
        /// <response code="200">Stores a volume (with all supporting informations).</response>
        /// <response code="400">One ore more arguments are invalid.</response>
        [HttpPost]
        [Route("media/volume/{token}")]
        [ActionName("UploadVolume")]
        [ResponseType(typeof (RasterImageAcquiredInfo))]
        public IHttpActionResult UploadVolumeData(string token)
        {
            // A malformed or unknown token gives BadRequest, as for raster images.
            var info = GetTmpAcquisitionData<VolumeAcquisitionInfo>(token);
            // Volume uploads have no path-only variant: a patient is always required, and NotFound
            // is returned when it does not exist.
            var patient = TryGetPatient(info.Patient);
            if (patient == null)
            {
                return NotFound();
            }

            // The body is read inside DoSaveVolume, so reading and saving both run through the
            // encoder queue; Result blocks until the guid of the saved volume is known.
            var result = _volumeEncoderQueue.Encode(() => DoSaveVolume(info, patient)).Result;

            // Used only for the RequestingStation in the notification; empty when there is no
            // order.
            var realOrder = TryGetOrder(info.OrderId);
            var requestingStation = realOrder != null ? realOrder.RequestingStation : string.Empty;

            // Single needs exactly one volume container for the new guid in the saved summary set.
            var container = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(result))
                    .ToList().OfType<IVolumeContainer>().Single(
                        it => it.Volume.Guid == result);

            // The response object is built before the notification is sent, so an exception while
            // building it means no notification goes out.
            var resp = this.Ok(new VolumeAcquiredInfo
            {
                PatientInfo =
                    _patientConverter.ToAppServiceDto(GetPatient(patient.Guid),
                        base.Request),
                VolumeSummary = ToMediaInfo(patient.Guid, container),
                ScanGuid = container.Scan.Guid
            });

            // The billing list holds the volume guid only when IsBillingRelevant is set; the last
            // flag is the inverse of WasTriggeredByUser.
            _notificationSender.Inform(new AcquisitionFinishedNotification(
                new[] { result },
                info.IsBillingRelevant ? new[] { result } : new Guid[0], Guid.Empty,
                requestingStation, !info.WasTriggeredByUser));

            return resp;
        }

        /// <summary>
        /// Builds a three-level tree: an outer scan with the fixed "Scan" descriptor, an inner scan
        /// with the requested descriptor, and the volume. The patient and order go on the outer
        /// root, the tree is saved, and the volume guid is returned to the queue.
        /// </summary>
        private async Task<Guid> DoSaveVolume(VolumeAcquisitionInfo info, IPatientModel patientModel)
        {
            var scanMediaBaseDescriptor = _mediaBaseDescriptorManager.GetByLogicalName(info.ScanDescriptor);
            var volumeModelDescriptor = _mediaBaseDescriptorManager.GetByLogicalName(info.VolumeDescriptor);
            // The binary body is read after both requested descriptors are resolved.
            var volumeData = await this.ReadBinaryContent();

            // The outer node always uses the descriptor with logical name "Scan", whatever the
            // request names as ScanDescriptor.
            var outerScanDescriptor = _mediaBaseDescriptorManager.GetByLogicalName("Scan");
            var actionModel = _mediaFactory.CreateMediaModel<IScanModel>(outerScanDescriptor.LogicalName);
            var volumeModel = _mediaFactory.CreateMediaModel<IVolumeModel>(volumeModelDescriptor.LogicalName);
            var scanModel = _mediaFactory.CreateMediaModel<IScanModel>(scanMediaBaseDescriptor.LogicalName);

            ((INewMediaBaseModel) actionModel).AddChild(scanModel);
            ((INewMediaBaseModel) scanModel).AddChild(volumeModel);

            // General info and spatial information are always mapped; the material information is
            // optional and skipped when null.
            var acquisitionInfo = new AcquisitionInfoS42();
            info.GeneralAcquisitionInfo.MapValuesTo(acquisitionInfo);
            info.SpatialInformation.MapValuesTo(acquisitionInfo);
            info.SimpleMaterialInformation?.MapValuesTo(acquisitionInfo);

            // Unlike the raster image Import, this overload takes the header first and the bytes
            // last.
            volumeModel.Import(info.VolumeHeader.ToFenterix(), new AcquisitionInfoSource(acquisitionInfo), volumeData);
            // Marks the volume as the original acquisition, as the raster image path does.
            volumeModel.IsInitial = true;

            var anatomicRegions = VelnoLin.Tools.Types.ClassicRegionCollection.Build(AnatomicRegionFilter.FilterAnatomicRegions(info.AnatomicRegions));
            volumeModel.ClassicRegions = anatomicRegions;

            // The patient is set on the outer root, so the whole tree belongs to that patient.
            actionModel.RootNode.SetPatient(patientModel);

            // The order is linked to the outer root with the outer descriptor; the returned order
            // is not used, and no order states are set on this path.
            CreateChildOrderForMedia(info.OrderId, actionModel.RootNode, outerScanDescriptor,  anatomicRegions);

            // The volume's root node is the outer scan, so this saves all three models.
            volumeModel.RootNode.SaveTree();

            return volumeModel.Guid;
        }

        /// <summary>
        /// Returns null when the id is null or the patient data service has no record; only then is
        /// the patient manager asked, so a manager lookup never runs for an unknown guid.
        /// </summary>
        private IPatientModel TryGetPatient(Guid? patient)
        {
            if (patient != null)
            {
                if (_patientDataService.GetByGuid(patient.Value) == null)
                {
                    return null;
                }
                return _patientManager.TryGetPatient(patient.Value, false);
            }
            return null;
        }

        /// <summary>
        /// Tries to create a child order model for the given root node, set the descriptor to that child model, and returns it.
        /// </summary>
        /// <param name="orderId">Try to get the order with this ID. May be <c>null</c>.</param>
        /// <param name="rootModel">The root model to link with the order.</param>
        /// <param name="descriptorModel">The descriptor of the root model.</param>
        /// <param name="affectedAnatomicRegions">The anatomy of the media model, will be the additional anatomy of the child order model.</param>
        /// <returns>The newly created child order model, if order ID is not null. Otherwise <c>null</c>.</returns>
        private IOrderModel CreateChildOrderForMedia(Guid? orderId, IMediaBaseModelRoot rootModel, IMediaBaseDescriptorModel descriptorModel, IEnumerable<string> affectedAnatomicRegions)
        {
            var orderModel = TryGetOrder(orderId);
            if (orderModel == null)
            {
                return null;
            }
            IOrderModel childOrderModel;
            // Checks whether some media already uses this order by its key. If so, a saved child
            // copy of the order is created, so each media gets its own order; otherwise the order
            // itself is reused.
            var alreadyUsedMedia = _mediaManager.TryGetMediaByOrderId(((IAccessOrderModelKey) orderModel).Key);
            if (alreadyUsedMedia != null)
            {
                childOrderModel = _orderManager.CreateSavedChildOrder(orderModel, descriptorModel, affectedAnatomicRegions);
                _logger.Info(string.Format("While taking an acquisition, a duplicate assignment of a media to an order was detected. A copy of the order will created and assigned to the media. OrderID is {0}, alredady assigned media: {1} ({2}), new media (root): {3} ({4})", orderId, alreadyUsedMedia.Guid, alreadyUsedMedia.MediaDescriptor.LogicalName, rootModel.Guid, rootModel.MediaDescriptor.LogicalName));
            }
            else
            {
                childOrderModel = orderModel;
            }
            ((INewMediaBaseModel) rootModel).SetOrder(childOrderModel);
            // The returned order is the one linked to the root, either the copy or the original.
            return childOrderModel;
        }

        /// <summary>
        /// A missing id gives null without calling the order manager; otherwise the result is
        /// whatever GetOrderModel returns for the id.
        /// </summary>
        private IOrderModel TryGetOrder(Guid? orderId)
        {
            if (!orderId.HasValue)
            {
                return null;
            }
            return _orderManager.GetOrderModel(orderId.Value);
        }

        /// <summary>
        /// Any exception from SetOrderState, including one for a null order, is swallowed and
        /// logged as a warning with Guid.Empty for a null order; the callers here ignore the
        /// returned flag.
        /// </summary>
        private bool TrySetOrderModel(IOrderModel orderModel, OrderState orderState)
        {
            try
            {
                _orderManager.SetOrderState(orderModel, orderState);
                return true;
            }
            catch (Exception e)
            {
                _logger.Warn(string.Format("Trying to set order state for order {0} failed ", orderModel != null ? orderModel.Guid : Guid.Empty), e);
                return false;
            }
        }

        /// <summary>
        /// Loads the header stored by WriteTmpAcquisition and deserializes it as T; T must match
        /// the type written for that token, or properties are lost or mismatched.
        /// </summary>
        private T GetTmpAcquisitionData<T>(string token)
        {
            Guid tokenGuid;
            // Only the D format is accepted: 32 hex digits with hyphens. A token in braces is
            // rejected and gets the same BadRequest as an unknown token.
            if (!Guid.TryParseExact(token, "D", out tokenGuid))
            {
                throw this.BadRequestException("No acquitition was found to upload data.");
            }

            // The token is formatted again with "D", which gives lowercase hex, so an uppercase
            // token still maps to the lowercase directory that WriteTmpAcquisition created.
            var infoFile = GetTempAcquisitionInfoFileName(tokenGuid.ToString("D"));
            if (! File.Exists(infoFile))
            {
                throw this.BadRequestException("No acquitition was found to upload data.");
            }

            // Read as UTF-8 bytes to match the encoding used when the header was written.
            var content = File.ReadAllBytes(infoFile);
            var contentAsString = Encoding.UTF8.GetString(content);
            return JsonConvert.DeserializeObject<T>(contentAsString);
        }

        private string WriteTmpAcquisition(object data)
        {
            // A fresh guid in D format serves both as the token returned to the client and as the
            // directory name.
            var tmpGuid = Guid.NewGuid().ToString("D");
            var tmpDir = GetTmpAcquisitionDirectoryName(tmpGuid);
            var infoFile = GetTempAcquisitionInfoFileName(tmpGuid);
            // The token directory is created first because File.WriteAllBytes does not create
            // missing directories.
            Directory.CreateDirectory(tmpDir);

            // The object is serialized with Json.NET default settings and stored as UTF-8 in
            // header.json.
            File.WriteAllBytes(infoFile, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)));
            return tmpGuid;
        }

        /// <summary>
        /// {acquisition temp directory} / {token} / header.json.
        /// </summary>
        private string GetTempAcquisitionInfoFileName(string token)
        {
            return Path.Combine(GetTmpAcquisitionDirectoryName(token), "header.json");
        }

        /// <summary>
        /// {acquisition temp directory} / {token}.
        /// </summary>
        private string GetTmpAcquisitionDirectoryName(string token)
        {
            // The temp root comes from the media share; every token gets its own subdirectory
            // there.
            return Path.Combine(_mediaShare.GetAcquisitionTempDirectory(), token);
        }

        /// <summary>
        /// Unlike TryGetPatient this throws NotFound with the guid as message when the patient
        /// record is missing.
        /// </summary>
        private PatientDto GetPatient(Guid key)
        {
            var patientDto = _patientDataService.GetByGuid(key);
            if (patientDto == null)
                throw this.NotFoundException(key.ToString());

            return patientDto;
        }

        #region resource locator

        private string GetMediaUploadUrl(string token, string uploadType)
        {
            var url = _addressResolver.GetBaseAddress(Request);
            return $"{url}/v3/media/{uploadType}/{token}";
        }
        /// <summary>
        /// The parent guid is formatted with D between media and the upload type, matching the
        /// media/{scanGuid}/rasterimage/{token} route.
        /// </summary>
        private string GetMediaUploadUrl(Guid parentGuid, string token, string uploadType)
        {
            var url = _addressResolver.GetBaseAddress(Request);
            return $"{url}/v3/media/{parentGuid:D}/{uploadType}/{token}";
        }

        #endregion

        /// <summary>
        /// Updates the rasterimage with new params.
        /// </summary>
        /// <param name="mediaGuid">Guid of raster image.</param>
        /// <param name="updateInfo">Update info.</param>
        /// <response code="200">Updated raster image.</response>
        /// <response code="400">One or more arguments are invalid.</response>
        [HttpPost]
        [Route("media/rasterImage/{mediaGuid}/data")]
        [ActionName("UpdateRasterImage")]
        public void UpdateRasterImage(Guid mediaGuid, RasterImageUpdateInfo updateInfo)
        {
            // The model is fetched by guid; the lock is then taken on its root node, so the whole
            // tree is locked during the update.
            var rasterImageModel = _mediaManager.GetMediaModel<IRasterImageModel>(mediaGuid);

            var lease = _mediaLockHelper.TryLockMedia(rasterImageModel.RootNode);
            if (! lease.WasSuccessful)
            {
                // When no lease is obtained nothing is loaded or changed, and the caller gets
                // Locked.
                throw this.LockedException();
            }

            try
            {
            // Load runs before any change so that the saved tree holds the stored data plus the
            // updates.
            rasterImageModel.Load();
            // Only supplied values are changed: a null Rotation keeps the current rotation, and a
            // null AnatomicRegions keeps the current regions.
            if (updateInfo.Rotation.HasValue)
            {
                rasterImageModel.Rotation = updateInfo.Rotation.Value;
            }

            if (updateInfo.AnatomicRegions != null)
            {
            // The nested AnatomicRegions list is filtered and rebuilt the same way as on
            // acquisition, then replaces the whole region collection.
            rasterImageModel.ClassicRegions = VelnoLin.Tools.Types.ClassicRegionCollection.Build(AnatomicRegionFilter.FilterAnatomicRegions(updateInfo.AnatomicRegions.AnatomicRegions));
            }

            // The lease is disposed when the update ends, whether it succeeded or not. A
            // LockException during the save is reported as Locked.
            try
            {
                rasterImageModel.RootNode.SaveTree();
            }
            catch(LockException e)
            {
                throw this.LockedException();
            }
            }
            finally
            {
                lease.Dispose();
            }
        }

        /// <summary>
        /// Updates the media with a new preview image.
        /// </summary>
        /// <param name="mediaGuid">Guid of scan.</param>
        /// <param name="previewImageUpdateInfo">Update preview image info.</param>
        /// <response code="200">Updated preview image.</response>
        /// <response code="400">One or more arguments are invalid.</response>
        [HttpPost]
        [Route("media/rasterImage/{mediaGuid}/replacepreview")]
        [ActionName("ReplacePreviewImage")]
        public void ReplacePreviewImage(Guid mediaGuid, PreviewImageUpdateInfo previewImageUpdateInfo)
        {
            // The guid is read as a scan; the lease on its root node must be obtained before the
            // bitmap is built.
            var scanModel = _mediaManager.GetMediaModel<IScanModel>(mediaGuid);

            var lease = _mediaLockHelper.TryLockMedia(scanModel.RootNode);
            if (!lease.WasSuccessful)
            {
                // No bitmap is created when the lock fails.
                throw this.LockedException();
            }
            try
            {
            // WPF BitmapSource.Create takes width, height, dpi, pixel format, no palette, the
            // pixel array and the stride in bytes per row. For a 100-pixel-wide Bgra32 image the
            // stride is 400, and the array must hold at least 400 times the height in bytes.
            var bitmap = BitmapSource.Create(
                previewImageUpdateInfo.Width,
                previewImageUpdateInfo.Height,
                previewImageUpdateInfo.DpiX,
                previewImageUpdateInfo.DpiY,
                previewImageUpdateInfo.PixelFormat.ToWpfPixelFormat(),
                null,
                previewImageUpdateInfo.PreviewImage,
                previewImageUpdateInfo.Stride);
            // The new bitmap replaces the scan's preview in memory; it is persisted only by the
            // SaveTree below.
            scanModel.ReplacePreviewImage(bitmap);

            try
            {
                // A LockException during the save is reported as Locked, as in UpdateRasterImage.
                scanModel.RootNode.SaveTree();
            }
            catch (LockException e)
            {
                throw this.LockedException();
            }
            }
            finally
            {
                // The lease is released on every path once it was obtained, including failures
                // while building the bitmap.
                lease.Dispose();
            }
        }

        /// <summary>
        /// Recreates the preview image.
        /// </summary>
        /// <param name="mediaGuid">Guid of scan.</param>
        /// <response code="200">Recreated preview image.</response>
        /// <response code="400">One or more arguments are invalid.</response>
        [HttpGet]
        [Route("media/rasterImage/{mediaGuid}/recreatepreview")]
        [ActionName("RecreatePreviewImage")]
        public void RecreatePreviewImage(Guid mediaGuid)
        {
            // Same lock, save and release pattern as ReplacePreviewImage, but the preview is
            // regenerated from the stored media instead of being supplied.
            var scanModel = _mediaManager.GetMediaModel<IScanModel>(mediaGuid);

            var lease = _mediaLockHelper.TryLockMedia(scanModel.RootNode);
            if (!lease.WasSuccessful)
            {
                throw this.LockedException();
            }
            try
            {
            // The regenerated preview is saved with the tree below while the lease is still held.
            scanModel.CreateOrRefreshPreviewImage();

            try
            {
                scanModel.RootNode.SaveTree();
            }
            catch (LockException e)
            {
                throw this.LockedException();
            }
            }
            finally
            {
                lease.Dispose();
            }
        }

        /// <summary>
        /// Only stores the injected dependencies; the logger is taken from the logger service for
        /// the runtime type of this controller.
        /// </summary>
        public V3MediaServiceFacade(ILoggerService loggerService, IMediaLockHelper mediaLockHelper, IFindingDataService findingDataService, IPatientDataService patientDataService,
            IMediaBaseDataService mediaBaseDataService, IPatientManager patientManager, IChunkService chunkService, IExporterLocator exporterLocator, IMediaManager mediaManager,
            IWebApiAddressResolver addressResolver, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaSummaryGateway mediaSummaryGateway,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, IMediaFactory mediaFactory, IMediaShare mediaShare, PatientConverter patientConverter,
            IOrderManager orderManager, INotificationSender notificationSender, VolumeEncoderQueue volumeEncoderQueue, AcquisitionInfoGateway acquisitionInfoGateway, IVolumeHeaderDataGateway volumeHeaderDataGateway, IMediaLoaderService mediaLoader)
        {
            _mediaLockHelper = mediaLockHelper;
            _findingDataService = findingDataService;
            _patientDataService = patientDataService;
            _mediaBaseDataService = mediaBaseDataService;
            _patientManager = patientManager;
            _chunkService = chunkService;
            _exporterLocator = exporterLocator;
            _mediaManager = mediaManager;
            _addressResolver = addressResolver;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _mediaFactory = mediaFactory;
            _mediaShare = mediaShare;
            _patientConverter = patientConverter;
            _orderManager = orderManager;
            _notificationSender = notificationSender;
            _volumeEncoderQueue = volumeEncoderQueue;
            _acquisitionInfoGateway = acquisitionInfoGateway;
            _volumeHeaderDataGateway = volumeHeaderDataGateway;
            _mediaLoader = mediaLoader;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// Returns a list (array) of filter options.
        /// </summary>
        /// <response code="200">Array of options</response>
        [HttpGet]
        [Route("media/filterOptions")]
        [ActionName("GetFilterOptions")]
        public FilterOption[] GetFilterOptions(string resourceCulture = null)
        {
            //set user defined culture
            CultureExtensions.GetCurrentCulture(this, resourceCulture);
            // Three fixed options are returned in this order; their display texts and descriptions
            // are string literals in this method.
            return new[]
            {
                new FilterOption("CLAHEFilter")
                {
                    FilterDisplayText = "CLAHE Filter",
                    FilterDescription = "N/A"
                },
                new FilterOption("MedianFilter")
                {
                    FilterDisplayText = "Median Filter",
                    FilterDescription = "N/A"
                },
                new FilterOption("UnsharpFilter")
                {
                    FilterDisplayText = "Unsharp Filter",
                    FilterDescription = "N/A"
                }
            };
        }

        /// <summary>
        /// Returns a single media.
        /// </summary>
        /// <param name="patientId">A concrete patientId that the requested media needs to belong to.</param>
        /// <param name="mediaId">requested media ID.</param>
        /// <param name="containerHash">requested container hash.</param>
        /// <param name="format">media assignment format.</param>
        /// <response code="200">The media.</response>
        /// <response code="400">Media is not from the given patient or does not exist in database.</response>
        /// <response code="404">No Patient found for PatientID.</response>
        /// <response code="405">Media requested does not belong to a patient. Request media with GET: media/... .</response>
        [HttpGet]
        [Route("patient/{patientId}/media/{mediaId}_{containerHash}")]
        [ActionName("GetMediaOfPatient")]
        public HttpResponseMessage Get(Guid patientId, Guid mediaId, long containerHash, MediaFormat format = MediaFormat.Png)
        {
            // All summaries of the patient are loaded, and the media guid must be among them;
            // otherwise NotFound with the media guid.
            var mediaSummaries = _mediaSummaryGateway.GetSummarySetByPatientGuid(patientId);
            if (mediaSummaries.Summaries.Select(mediaSummary => mediaSummary.Guid).Contains(mediaId) == false)
            {
                throw this.NotFoundException(mediaId.ToString("D"));
            }

            // Passing true makes DoGet also require that the media has a patient assignment.
            return DoGet(true, mediaId, containerHash, format);
        }

        /// <summary>
        /// Returns a single media (the patient assignment has been skipped).
        /// </summary>
        /// <param name="mediaId">requested media ID.</param>
        /// <param name="containerHash">requested container hash.</param>
        /// <param name="format">media assignment format.</param>
        /// <response code="200">The media (content is supposed to be displayed by using the client device render functionality).</response>
        /// <response code="400">Media is not from the given patient or does not exist in database.</response>
        /// <response code="404">No Patient found for PatientID.</response>
        /// <response code="405">Media requested is not allowed.</response>
        [HttpGet]
        [Route("media/{mediaId}_{containerHash}")]
        [ActionName("GetMedia")]
        public HttpResponseMessage Get(Guid mediaId, long containerHash, MediaFormat format = MediaFormat.Png)
        {
            // Passing false makes DoGet reject media that is assigned to a patient, so such media
            // must be requested through the patient route.
            return DoGet(false, mediaId, containerHash, format);
        }

        /// <summary>
        /// Shared body of both Get actions: it finds the container, checks the outsourced flag and
        /// the patient assignment, then streams the requested format.
        /// </summary>
        private HttpResponseMessage DoGet(bool mediaShouldHavePatient, Guid mediaId, long containerHash, MediaFormat format)
        {
            // The container must match both the guid and the hash; a stale hash gives NotFound.
            var mediaSummaryContainer = GetMediaContainer(mediaId, containerHash);

             // Outsourced media gives Moved before any patient check.
             if (mediaSummaryContainer.Info.IsOutsourced)
            {
                throw this.MovedException(mediaId.ToString("D"));
            }

            // The two checks split media by assignment: with true, media without a patient gives
            // NotFound; with false, media with a patient gives NotFound.
            if (mediaShouldHavePatient)
            {
                if (mediaSummaryContainer.Info.PatientGuid.HasValue == false)
                {
                    throw this.NotFoundException(mediaId.ToString("D"));
                }
            }

            if (! mediaShouldHavePatient)
            {
                if (mediaSummaryContainer.Info.PatientGuid.HasValue)
                {
                    throw this.NotFoundException(mediaId.ToString("D"));
                }
            }

            switch (format)
            {
                // The stored preview chunk is returned when a path exists; otherwise a bundled
                // DefaultPreviewImage.jpg is read from the Resources folder next to the assembly.
                case MediaFormat.PreviewImage:
                    return BaseExtensions.CreateResponse(
                        string.IsNullOrEmpty(mediaSummaryContainer.Info.PreviewImagePath)
                            ? File.OpenRead(Path.GetDirectoryName(GetType().Assembly.Location) + @"\Resources\DefaultPreviewImage.jpg")
                            : _chunkService.LoadChunk(mediaSummaryContainer.Info.PreviewImagePath),
                        "image/jpeg");
                case MediaFormat.Png:
                    // Png, Jpg and Tif go through the same exporter path and differ only in the
                    // extension key and the content type.
                    return BaseExtensions.CreateResponse(
                        ExportToBitmap(mediaSummaryContainer, ".png"),
                        "image/png");
                case MediaFormat.Jpg:
                    return BaseExtensions.CreateResponse(
                        ExportToBitmap(mediaSummaryContainer, ".jpg"),
                        "image/jpeg");
                case MediaFormat.Tif:
                    return BaseExtensions.CreateResponse(
                        ExportToBitmap(mediaSummaryContainer, ".tif"),
                        "image/tiff");
                // Volume export is served as a raw octet stream; non-volume containers give
                // NotSupported inside ExportToGenericVolume.
                case MediaFormat.Vol:
                    return BaseExtensions.CreateResponse(
                        ExportToGenericVolume(mediaSummaryContainer),
                        "application/octet-stream");
                // Any other MediaFormat value gives BadRequest with "format" as the message.
                default:
                    throw this.BadRequestException("format");
            }
        }

        /// <summary>
        /// Returns display informations about a given media.
        /// </summary>
        /// <param name="mediaId">requested media ID.</param>
        /// <response code="200">The display informations for the given media.</response>
        /// <response code="404">No media found for media ID.</response>
        [HttpGet]
        [Route("media/{mediaId}/displayInfo")]
        [ActionName("GetDisplayInfo")]
        public DisplayInfo GetDisplayInfo(Guid mediaId)
        {
            // The result is filled step by step; lookups that fail throw before it is returned.
            var result = new DisplayInfo();

            var rasterImageModel = _mediaManager.GetMediaModel<IRasterImageModel>(mediaId);

            if (rasterImageModel == null)
            {
                throw this.NotFoundException(mediaId.ToString("D"));
            }

            // Load runs before reading acquisition info and rotation so that both come from the
            // stored media.
            rasterImageModel.Load();

            // A null source gives NotSupported rather than NotFound, because the media itself
            // exists.
            var acquisitionInfoSource = _acquisitionInfoGateway.TryGetAcquisitionInfoSource(rasterImageModel);

            if (acquisitionInfoSource == null)
            {
                throw this.NotSupportedException(
                    $"No non legacy acquisition info for media with GUID {mediaId} was found.");
            }

            // The raw info is assumed to be AcquisitionInfoS42. Missing hints leave the result's
            // hints null.
            ImageProcessingHintsS42 imageProcessingHints = ((AcquisitionInfoS42) acquisitionInfoSource.RawAcquisitionInfo).ImageProcessingHints;

            result.ImageProcessingHints = imageProcessingHints?.ToAppServiceDto();

            // Exposure quality is set only when exposure meter info exists; each of its four
            // values is cast to double.
            if (rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo != null)
            {
                result.ExposureQuality = new ExposureQuality
                {
                    High = (double) rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo?.High,
                    Low = (double) rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo?.Low,
                    Optimum = (double) rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo?.Optimum,
                    Value = (double) rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo?.Value
                };
            }

            // Rotation is always set, whether or not hints and exposure data exist.
            result.Rotation = rasterImageModel.Rotation;

            return result;
        }

        /// <summary>
        /// Returns the acquisition info for a given media.
        /// </summary>
        /// <param name="patientId">requested patient ID.</param>
        /// <param name="mediaId">requested media ID.</param>
        /// <response code="200">The acquisition info for the given media.</response>
        /// <response code="404">No media found for media ID or it does not belong to the specified patientId.</response>
        [HttpGet]
        [Route("patient/{patientId}/media/{mediaId}/acquisitionInfo")]
        [ActionName("GetAcquisitionInfo")]
        public AccumulatedAcquisitionInfo GetAcquisitionInfo(Guid patientId, Guid mediaId)
        {
            // The same guid is fetched as a general model and as a raster image; for non-raster
            // media the raster model can be null, which leaves Rotation and ExposureQuality null
            // below.
            var mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(mediaId);
            var rasterImageModel = _mediaManager.GetMediaModel<IRasterImageModel>(mediaId);
            rasterImageModel?.Load();

            // The media's root patient must equal the requested patient; a mismatch gives
            // NotFound, as if the media did not exist.
            if (mediaModel.RootNode.Patient.Guid != patientId)
            {
                throw this.NotFoundException(mediaId.ToString("D"));
            }

            // The source is looked up from the general model, so volumes are covered as well as
            // raster images.
            var acquisitionInfoSource = _acquisitionInfoGateway.TryGetAcquisitionInfoSource(mediaModel);

            if (acquisitionInfoSource == null)
            {
                throw this.NotSupportedException(
                    $"No non legacy acquisition info for media with GUID {mediaId} was found.");
            }

            var acquisitionInfo = acquisitionInfoSource.GetAcquisitionInfo();
            
            // Hint extraction is guarded: any failure, such as a raw info of another type, is
            // logged as an error and leaves the hints null while the rest is still returned.
            ImageProcessingHints imageProcessingHints = null;
            try
            { 
                imageProcessingHints = ((AcquisitionInfoS42) acquisitionInfoSource?.RawAcquisitionInfo).ImageProcessingHints?.ToAppServiceDto();
            }
            catch (Exception ex)
            {
                _logger.Error("Couldn't retrieve ImageProcessingHints from AcquisitionInfo", ex);
            }
            

            // Null values stay null. JawForm maps Regular and Pointed by name and any other value
            // to Angular; TempleWidth maps Small and Medium by name and any other value to Large.
            // DeviceDriverSoftwareVersion comes from AcquisitionDriver and DeviceFirmwareVersion
            // from SoftwareVersion. Auto correction is null without AutoCal, only the first
            // orientation marker is used and is null for an empty list, and the volume parts are
            // null when VolumeSpecific is missing.
            return new AccumulatedAcquisitionInfo()
            {
                GeneralAcquisitionInfo = new GeneralAcquisitionInfo()
                {
                    AcquisitionDateTime = acquisitionInfo.General.AcquisitionDateTime,
                    Hardware = acquisitionInfo.General.Hardware,
                    AcquisitionWasInterrupted = acquisitionInfo.General.AcquisitionWasInterrupted,
                    CameraSerial = acquisitionInfo.General.CameraSerial,
                    DeviceDriverSoftwareVersion = acquisitionInfo.General.AcquisitionDriver,
                    DeviceFirmwareVersion = acquisitionInfo.General.SoftwareVersion,
                    DeviceSerial = acquisitionInfo.General.DeviceSerial,
                    DiaphragmSerial = acquisitionInfo.General.DiaphragmSerial,
                    ExposureTime = acquisitionInfo.General.ExposureTime,
                    ForheadBrace = acquisitionInfo.General.ForheadBrace,
                    ImageAreaDoseProduct = acquisitionInfo.General.ImageAreaDoseProduct,
                    ImageProcessingSoftwareVersion = acquisitionInfo.General.ImageProcessingSoftwareVersion,
                    JawForm = !acquisitionInfo.General.JawForm.HasValue
                        ? (JawFormEnum?) null
                        : acquisitionInfo.General.JawForm == FenterixJawFormEnum.Regular
                            ? JawFormEnum.Regular
                            : acquisitionInfo.General.JawForm == FenterixJawFormEnum.Pointed
                                ? JawFormEnum.Pointed
                                : JawFormEnum.Angular,
                    SequenceId = acquisitionInfo.General.SequenceID,
                    TempleWidth = !acquisitionInfo.General.TempleWidth.HasValue
                        ? (TempleWidthEnum?) null
                        : acquisitionInfo.General.TempleWidth == FenterixTempleWidthEnum.Small
                            ? TempleWidthEnum.Small
                            : acquisitionInfo.General.TempleWidth == FenterixTempleWidthEnum.Medium
                                ? TempleWidthEnum.Medium
                                : TempleWidthEnum.Large,
                    TripodPosition = acquisitionInfo.General.TripodPosition,
                    TubeSerial = acquisitionInfo.General.TubeSerial,
                    XRayTubeCurrent = acquisitionInfo.General.XRayTubeCurrent,
                    XRayTubeVoltage = acquisitionInfo.General.XRayTubeVoltage
                },
                AutoCorrAcquisitionInfo = !acquisitionInfo.AutoCorr.AutoCal.HasValue
                ? null
                : new AutoCorrAcquisitionInfo()
                {
                    AutoCal = acquisitionInfo.AutoCorr.AutoCal.Value,
                },
                SpatialInformation = acquisitionInfo?.VolumeSpecific?.SpatialInformation != null ? acquisitionInfo.VolumeSpecific.SpatialInformation.ToAppServiceDto() : null,
                OrientationMarker = !acquisitionInfo.OrientationMarkers.Any() ? null : new OrientationMarker
                {
                    LRMark = acquisitionInfo.OrientationMarkers[0].LRMark,
                    LogicalPosition = acquisitionInfo.OrientationMarkers[0].LogicalPosition.ToAppServiceDto()
                },
                SimpleMaterialInformation = (acquisitionInfo.VolumeSpecific == null || acquisitionInfo.VolumeSpecific.SimpleMaterialInformation == null) ? null : new SimpleMaterialInformation()
                {
                    StructureOffset = acquisitionInfo.VolumeSpecific.SimpleMaterialInformation.StructureOffset
                },
                 Rotation = rasterImageModel == null ? (double?) null : rasterImageModel.Rotation,
                 ImageProcessingHints = imageProcessingHints,
                 ExposureQuality = (rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo == null) ? null : new ExposureQuality
                 {
                     High = (double) rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo?.High,
                     Low = (double) rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo?.Low,
                     Optimum = (double) rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo?.Optimum,
                     Value = (double) rasterImageModel?.AcquisitionInfo?.ExposureMeterInfo?.Value
                 }
            };
        }

        /// <summary>
        /// Returns a list (array) of media (summary: patient scans, images; details (via ID): raw media bytes (TBD)).
        /// </summary>
        /// <param name="patient">content is limited by patient.</param>
        /// <response code="200">A list of media of patient.</response>
        /// <response code="404">No patient found for ID.</response>
        [HttpGet]
        [Route("patient/{patient}/media")]
        [ActionName("MediaList")]
        public MediaInfo[] MediaList(Guid patient)
        {
            // NotFound is thrown with text such as "Patient: {guid}" when the patient record is
            // missing.
            var patientDto = _patientDataService.GetByGuid(patient);
            if (patientDto == null)
            {
                throw this.NotFoundException("Patient: " + patient);
            }

            // Only containers that IsSelectableByUser approves are returned, each turned into a
            // MediaInfo with patient-scoped URLs.
            return _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySetByPatientGuid(patientDto.Guid))
                .Where(mediaSummaryContainer => mediaSummaryContainer.IsSelectableByUser())
                .Select(mediaSummaryContainer => ToMediaInfo(patient, mediaSummaryContainer)).ToArray();
        }

        /// <summary>
        /// The preview URL uses the PreviewImage format and the main URL has no format suffix. The
        /// acquisition info URL is built only when a patient guid is given; for path-only media it
        /// is an empty string.
        /// </summary>
        private MediaInfo ToMediaInfo(Guid? patientId, IMediaSummaryContainer container)
        {
            return container.ToAppServiceDto(GetMediaUrl(patientId, container, MediaFormat.PreviewImage), GetMediaUrl(patientId, container), 
                patientId.HasValue ? String.Format("{0}/v3/patient/{1}/media/{2:D}/acquisitionInfo", _addressResolver.GetBaseAddress(Request), patientId.Value, container.Info.Guid) : String.Empty,
                _findingDataService);
        }

        /// <summary>
        /// Returns a MediaHeader.
        /// </summary>
        /// <param name="mediaId">MediaId of the requested header</param>
        /// <response code="200">Ok</response>
        /// <response code="400">No header for media found.</response>
        [HttpGet]
        [Route("media/{mediaId}/header")]
        [ActionName("GetMediaHeader")]
        public VolumeHeader GetMediaHeader(Guid mediaId)
        {
            // Returns null when the gateway has no header for the guid; otherwise the eight values
            // are copied one by one into the API type.
            var result = _volumeHeaderDataGateway.TryLoadVolumeHeader(mediaId);
            if (result.HasValue)
            {
                return new VolumeHeader()
                {
                    BitsPerVoxel = result.Value.BitsPerVoxel,
                    DataBitsPerVoxel = result.Value.DataBitsPerVoxel,
                    VoxelCountX = result.Value.VoxelCountX,
                    VoxelCountY = result.Value.VoxelCountY,
                    VoxelCountZ = result.Value.VoxelCountZ,
                    VoxelSizeX = result.Value.VoxelSizeX,
                    VoxelSizeY = result.Value.VoxelSizeY,
                    VoxelSizeZ = result.Value.VoxelSizeZ
                };
            }

            return null;
        }

        private IMediaSummaryContainer GetMediaContainer(Guid key, long mediaSummaryContainerHash)
        {
            // The first container whose hash matches is used. Without a match NotFound carries the
            // anonymous object's text, for example "{ key = <guid>, mediaSummaryContainerHash = 42
            // }".
            var container = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(key))
                .FirstOrDefault(mediaSummaryContainer => mediaSummaryContainer.Info.Hash == mediaSummaryContainerHash);
            if (container != null)
            {
                return container;
            }
            throw this.NotFoundException(new { key, mediaSummaryContainerHash }.ToString());
        }

        /// <summary>
        /// For example, no patient, hash 42 and PreviewImage give
        /// "{base}/v3/media/{guid}_42?format=PreviewImage"; with a patient the path is
        /// "/v3/patient/{patient}/media/{guid}_42", and with no format no suffix is added.
        /// </summary>
        private string GetMediaUrl(Guid? patientId, IMediaSummaryContainer container, MediaFormat? mediaFormat = null)
        {
            var mediaFormatSuffix = mediaFormat.HasValue ? "?format=" + mediaFormat : string.Empty;
            if (patientId.HasValue == false)
            {
                return string.Format("{0}/v3/media/{1}_{2}" + mediaFormatSuffix, _addressResolver.GetBaseAddress(Request),
                    container.Info.Guid.ToString("D"),
                    container.Info.Hash);
            }
            return string.Format("{0}/v3/patient/{1}/media/{2}_{3}" + mediaFormatSuffix, _addressResolver.GetBaseAddress(Request),
                patientId.Value.ToString("D"),
                container.Info.Guid.ToString("D"), container.Info.Hash);
        }

        private Stream ExportToBitmap(IMediaSummaryContainer mediaSummaryContainer, string fileFormat)
        {
            // The extension doubles as the exporter key and as the format key passed to Export.
            return DoExportImage(mediaSummaryContainer, fileFormat);
        }

        private Stream DoExportImage(IMediaSummaryContainer mediaSummaryContainer, string fileFormatKey)
        {
            // Non-raster containers give NotSupported here, before an exporter is looked up.
            var mediaModel = ToMediaModel(mediaSummaryContainer);
            // The exporter is found by the extension key and cast to the raster image exporter
            // interface.
            var rasterImageFileExporter = (IRasterImageFileExporter) _exporterLocator.GetExporter(fileFormatKey);
            // The default source image is rotated by the stored rotation, so the export has the
            // same rotation that UpdateRasterImage saved.
            var rotatedBitmap = mediaModel.GetDefaultSourceInstance().RasterImage.Rotate(mediaModel.Rotation);
            var result = rasterImageFileExporter.Export(rotatedBitmap.PixelData, rotatedBitmap.Header, fileFormatKey, mediaModel, true);
            // The stream is rewound so the response is read from its first byte.
            result.Position = 0;
            return result;
        }

        private Stream ExportToGenericVolume(IMediaSummaryContainer mediaSummaryContainer)
        {
            // Only volume containers can be exported here; any other kind gives NotSupported.
            var volumeContainer = mediaSummaryContainer as IVolumeContainer;
            if (!(mediaSummaryContainer is IVolumeContainer))
            {
                throw this.NotSupportedException("Only volume images are supported.");
            }

            var mediaGuid = volumeContainer.Volume.Guid;

            // The stored record supplies file path, file type and descriptor, which choose the
            // loader below.
            var mediaDto = _mediaBaseDataService.GetByGuid(mediaGuid);
            if (mediaDto == null)
            {
                throw this.NotFoundException(mediaGuid.ToString());
            }

            // The kind decides the loader: XG volumes resolve a main path first, standard volumes
            // load the stored path directly, and third-party volumes are refused.
            var kind = GetVolumeKind(mediaDto);
            switch (kind)
            {
                case VolumeKind.XgVolume:
                    // The main file path is resolved from the stored path and file type before the
                    // XG loader reads it.
                    var volumePath = _mediaLoader.TryGetVolumeMainPath(mediaDto.FilePath, mediaDto.FileType);
                    return _mediaLoader.LoadXGVolume(volumePath, false);
                case VolumeKind.ThirdPartyVolume:
                    throw this.NotSupportedException("Third party volumes cannot be loaded.");
                case VolumeKind.StandardVolume:
                    return _mediaLoader.LoadVolume(mediaDto.FilePath, false);
                default:
                    throw this.NotSupportedException("Volume cannot be loaded.");
            }
        }

        /// <summary>
        /// The checks run in order, so the third-party descriptor wins even when the file type
        /// starts with "XG.Volume"; a null file type falls through to StandardVolume.
        /// </summary>
        private static VolumeKind GetVolumeKind(MediaBaseDto mediaBaseDto)
        {
            if (mediaBaseDto.Descriptor.LogicalName == @"XRay3D.Volume.3rdParty")
            {
                return VolumeKind.ThirdPartyVolume;
            }

            if (mediaBaseDto.FileType != null && mediaBaseDto.FileType.StartsWith("XG.Volume"))
            {
                return VolumeKind.XgVolume;
            }

            return VolumeKind.StandardVolume;
        }

        /// <summary>
        /// The model is loaded with its tree, and the instance with the same guid is taken from
        /// that tree, so the image is returned in its loaded state.
        /// </summary>
        private IRasterImageModel ToMediaModel(IMediaSummaryContainer mediaSummaryContainer)
        {
            if (!(mediaSummaryContainer is IRasterImageContainer))
            {
                throw this.NotSupportedException("Only raster images are supported.");
            }

            var rasterImageModel = _mediaManager.GetMediaModel<IRasterImageModel>(mediaSummaryContainer.Info.Guid);
            return _mediaManager.LoadTree(rasterImageModel).GetSelfAndAllChildrenModels().OfType<IRasterImageModel>().Single(imageModel => imageModel.Guid == rasterImageModel.Guid);

        }

        /// <summary>
        /// Volume categories that GetVolumeKind derives from a stored media record and
        /// ExportToGenericVolume switches on.
        /// </summary>
        internal enum VolumeKind
        {
            XgVolume,

            ThirdPartyVolume,

            StandardVolume
        }

    }
}
