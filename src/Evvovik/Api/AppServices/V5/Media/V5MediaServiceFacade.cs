/*
 * Serves HTTPS Web API endpoints for media: acquisition uploads, descriptor registration, image
 * and preview updates, exports and acquisition metadata. Each upload takes two calls. A create
 * call stores the request as JSON under a new GUID token in the media share's temp directory and
 * returns an upload URL. The upload call reads that JSON back, reads the binary body, builds a
 * media tree through the media factory, imports the data, sets a patient or a no-patient storage
 * path, links an order, saves, builds previews and sends a notification. Read endpoints find media
 * through summary containers, addressed by media Guid and container hash, and serve them through
 * the exporter locator, the volume loader or the chunk service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Evvovik.Api.AppServices.Common.Internal.ActionResult;
using Evvovik.Api.AppServices.V5.Helper;
using Evvovik.Api.AppServices.V5.Patients;
using Evvovik.Api.AppServices.V5.Types.Descriptor;
using Evvovik.Api.AppServices.V5.Types.Media;
using Evvovik.Api.AppServicesTools;
using Evvovik.Api.AppServicesTools.Framework;
using Evvovik.MediaStorage;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.Rendering;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.Authentication;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;

using HttpExtensions = Evvovik.Api.AppServicesTools.Framework.HttpExtensions;
using FenterixJawFormEnum = VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum;
using FenterixTempleWidthEnum = VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum;
using Newtonsoft.Json;


namespace Evvovik.Api.AppServices.V5.Media
{
    /// <summary>
    /// All routes below are relative to the "v5" prefix and need HTTPS. The URLs this class builds
    /// for clients are written with "/V5/" and the route segments used here.
    /// </summary>
    [RoutePrefix("v5")]
    [SidexisLinkAuthenticator("FooBar")]
    [RequireHttps]
    public class V5MediaServiceFacade : ApiController
	{
        /// <summary>
        /// Path segment placed in upload URLs. It has to equal the literal "rasterimage" segment of
        /// the upload routes, or the returned URL would not reach UploadRasterImageData.
        /// </summary>
        private const string RasterImageUploadType = "rasterimage";
        /// <summary>
        /// Path segment placed in the volume upload URL. It has to equal the literal "volume"
        /// segment of the UploadVolume route.
        /// </summary>
        private const string VolumeUploadType = "volume";

        private readonly IPatientManager _patientManager;
        private readonly PatientConverter _patientConverter;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IMediaFactory _mediaFactory;
        /// <summary>
        /// Supplies the acquisition temp directory. Create calls write the stored requests under it
        /// and upload calls read them back from it.
        /// </summary>
        private readonly IMediaShare _mediaShare;
        private readonly IOrderManager _orderManager;
        private readonly INotificationSender _notificationSender;
        /// <summary>
        /// DoSaveVolume does not run directly in the request. It is handed to this queue, and
        /// UploadVolumeData waits for the Guid that the queued work returns.
        /// </summary>
        private readonly VolumeEncoderQueue _volumeEncoderQueue;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IFindingDataService _findingDataService;
        private readonly IPatientDataService _patientDataService;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        /// <summary>
        /// Loads stored files by path. It serves preview images and filtered PNG snapshots, and
        /// checks that a snapshot exists.
        /// </summary>
        private readonly IChunkService _chunkService;
        private readonly IExporterLocator _exporterLocator;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Gives the secured base address of the current request. Every URL returned to clients
        /// starts with it.
        /// </summary>
        private readonly ISecuredWebApiAddressResolver _addressResolver;
        /// <summary>
        /// Gives the acquisition info source stored for a media model. A null source leads to
        /// NotSupported in GetDisplayInfo and DoGetAcquisitionInfo.
        /// </summary>
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;
        private readonly ILogger _logger;
        private readonly IVolumeHeaderDataGateway _volumeHeaderDataGateway;
        /// <summary>
        /// Loads volume data streams for the genericvolume export. The field name differs from the
        /// interface name.
        /// </summary>
        private readonly IVolumeLoadSaveService _mediaLoader;

        /// <summary>
        /// First of the two raster acquisition calls. Assert runs before anything is written, so a
        /// request that fails it leaves no temp file behind. The returned URL points at
        /// UploadRasterImageData.
        /// </summary>
        [HttpPost]
        [Route("media/rasterimage")]
        [ActionName("CreateRasterImage")]
        public RasterImageUploadInfo CreateRasterImage(RasterImageAcquisitionInfo rasterImageAcquisitionInfo)
        {
            rasterImageAcquisitionInfo.Assert();

            // The token is a new Guid in "D" form. For example, the URL becomes
            // "<base>/V5/media/rasterimage/<token>", and the stored JSON lies in
            // <temp>/<token>/header.json.
            var token = WriteTmpAcquisition(rasterImageAcquisitionInfo);
            return new RasterImageUploadInfo { UploadUrl = GetMediaUploadUrl(token, RasterImageUploadType) };
        }

        /// <summary>
        /// Second raster acquisition call. It builds a scan with one raster image under it, imports
        /// the request body as pixel data, ties the tree to a patient or to a storage path, links
        /// the order, saves, previews and notifies. It then answers with the image's summary and
        /// the scan Guid.
        /// </summary>
        [HttpPost]
        [Route("media/rasterimage/{token}")]
        [ActionName("UploadRasterImage")]
        [ResponseType(typeof(RasterImageAcquiredInfo))]
        public async Task<IHttpActionResult> UploadRasterImageData(string token)
        {
            // A token that is not a "D" Guid, or that has no stored file, ends in BadRequest
            // before any other work.
            var info = GetTmpAcquisitionData<RasterImageAcquisitionInfo>(token);
            // Throws a plain Exception, not a BadRequest, when both or neither of the patient and
            // the path are given.
            EnsurePatientOrPathAreGiven(info.Patient, info.MediaStoragePathWhenNoPatientIsGiven);

            IPatientModel patientModel = null;
            // The path is the deciding field. With no path a patient is required and must exist
            // and not be deleted; with a path no patient is looked up.
            if (string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
            {
                patientModel = TryGetPatient(info.Patient);
                if (patientModel == null)
                {
                    // Covers a missing Guid, an unknown or deleted patient and a lookup that
                    // threw, since TryGetPatient gives null for each of them.
                    return this.NotFound(string.Format("The patient with guid '{0}' was not found.", info.Patient));
                }
            }

            // The body is read only after the patient check, so an unknown patient is rejected
            // without reading the image.
            var imageData = await this.ReadBinaryContent();

            // The request names descriptors by logical name. The model is created from the
            // LogicalName of the descriptor that comes back, and that same descriptor object is
            // later passed to the order.
            var imageDescriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(info.ImageDescriptor);
            var rasterImageModel = _mediaFactory.CreateMediaModel<IRasterImageModel>(imageDescriptorModel.LogicalName);

            // The scan descriptor is looked up separately from the image descriptor, so the scan
            // and the image can have different descriptors.
            var scanDescriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(info.ScanDescriptor);
            var scanModel = _mediaFactory.CreateMediaModel<IScanModel>(scanDescriptorModel.LogicalName);
            ((INewMediaBaseModel)scanModel).AddChild(rasterImageModel);
            
            // Gathers the request's acquisition sections into one AcquisitionInfoS42. Import
            // receives it wrapped in an AcquisitionInfoSource.
            var acquisitionInfo = new AcquisitionInfoS42();
            info.GeneralAcquisitionInfo.MapValuesTo(acquisitionInfo);
            info.OrientationMarker.MapValuesTo(acquisitionInfo);
            // These three sections are optional in the request; GeneralAcquisitionInfo and
            // OrientationMarker must be present.
            info.AutoCorrAcquisitionInfo?.MapValuesTo(acquisitionInfo);
            info.ImageProcessingHints?.MapValuesTo(acquisitionInfo);
            info.ExposureQuality?.MapValuesTo(acquisitionInfo);

            // Import needs the tree to exist first: the image is added under its scan before the
            // import.
            rasterImageModel.Import(imageData, info.ImageHeader.ToFenterix(), new AcquisitionInfoSource(acquisitionInfo), false);
            
            // Anatomic regions pass through AnatomicRegionFilter before the collection is built.
            // The same collection is stored on the image and passed on for a possible child order.
            var affectedAnatomicRegions = ClassicRegionCollection.SafeBuild(AnatomicRegionFilter.FilterAnatomicRegions(info.AnatomicRegions));
            rasterImageModel.ClassicRegions = affectedAnatomicRegions;
            // Marks this image as the scan's initial image. AttachComputedRasterImage later needs
            // exactly one initial image under a scan and copies its descriptor.
            rasterImageModel.IsInitial = true;

            // The same path test as above decides whether the patient is set or the media is
            // marked as having no patient, so patientModel is non-null in the first branch.
            if (string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
            {
                rasterImageModel.RootNode.SetPatient(patientModel);
            }
            else
            {
                rasterImageModel.RootNode.ConfirmMediaHasNoPatient(info.MediaStoragePathWhenNoPatientIsGiven);
            }

            // Returns null when the request has no OrderId. Otherwise it returns either the named
            // order or a saved child order, already set on the scan's root node.
            var orderModel = CreateChildOrderForMedia(info.OrderId, scanModel.RootNode, imageDescriptorModel, affectedAnatomicRegions);

            // Sets Accepted and then InProgress before the tree is saved, and Completed only after
            // the notification. A null order (no OrderId) makes each call fail, log a warning and
            // return false, so the upload still goes on.
            TrySetOrderModel(orderModel, OrderState.Accepted);
            TrySetOrderModel(orderModel, OrderState.InProgress);

            // Reads the order named in the request again, even when a child order was created
            // above. The requesting station therefore always comes from that order, and it is an
            // empty string when there is no OrderId.
            var order = TryGetOrder(info.OrderId);
            var requestingStation = order != null ? order.RequestingStation : string.Empty;

            // SaveTree returns the saved models, and a preview is built for each of them after it
            // has been saved.
            foreach (var mediaModel in rasterImageModel.RootNode.SaveTree())
            {
                mediaModel.CreateOrRefreshPreviewImage();
            }

            // The billing list holds the image Guid only when IsBillingRelevant is set, otherwise
            // it is empty. The notification's flag is the negation of WasTriggeredByUser.
            _notificationSender.Inform(new AcquisitionFinishedNotification(new[] { rasterImageModel.Guid }, info.IsBillingRelevant ? new[] { rasterImageModel.Guid } : new Guid[0], Guid.Empty, requestingStation, !info.WasTriggeredByUser, patientModel?.Guid));

            // Summaries are read only after SaveTree has run. They are queried by the image Guid
            // and turned into containers to build the response.
            var mediaSummaryContainers = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(rasterImageModel.Guid), false).ToList();
            // Single throws unless exactly one raster container among the new summaries matches
            // the saved image Guid.
            var container = mediaSummaryContainers.OfType<IRasterImageContainer>().Single(imageContainer => imageContainer.RasterImage.Guid == rasterImageModel.Guid);

            // Runs only when everything above succeeded. If the container lookup throws, the order
            // keeps the InProgress state set earlier.
            TrySetOrderModel(orderModel, OrderState.Completed);
            
            // GetPatient reads the patient DTO again and throws NotFound if it is gone. For a
            // path-only upload PatientInfo stays null and the summary URLs use the no-patient
            // route.
            var acquisitionFinishedInfo = new RasterImageAcquiredInfo
            {
                PatientInfo = patientModel == null ? null : _patientConverter.ToAppServiceDto(GetPatient(patientModel.Guid), Request),
                RasterImageSummary = ToMediaInfo(patientModel?.Guid, container),
                ScanGuid = container.TryGetScan().Guid
            };

			return Ok(acquisitionFinishedInfo);
		}

        /// <summary>
        /// Exactly one of the two must be present. For example, a patient Guid together with a
        /// whitespace path passes, because whitespace counts as no path. A Guid together with a
        /// path fails, and neither of them fails too.
        /// </summary>
        private static void EnsurePatientOrPathAreGiven(Guid? patientGuid, string mediaStoragePathWhenNoPatientIsGiven)
        {
            // && binds tighter than ||, so the test is (Guid and path) or (no Guid and no path).
            // Either case is rejected.
            if (patientGuid.HasValue && !string.IsNullOrWhiteSpace(mediaStoragePathWhenNoPatientIsGiven)
                || !patientGuid.HasValue && string.IsNullOrWhiteSpace(mediaStoragePathWhenNoPatientIsGiven))
            {
                throw new Exception("Either Patient or MediaStoragePathWhenNoPatientIsGiven must be given (XOR).");
            }
        }

        /// <summary>
        /// First call for adding a computed raster image to an existing scan. The scan Guid goes
        /// into the upload URL and is not part of the stored JSON.
        /// </summary>
        [HttpPost]
        [Route("media/{scanGuid}/rasterimage")]
        [ActionName("AttachComputedRasterImage")]
        public RasterImageUploadInfo AttachComputedRasterImage(Guid scanGuid, RasterImageAttachInfo rasterImageAttachInfo)
        {
            rasterImageAttachInfo.Assert();

            var token = WriteTmpAcquisition(rasterImageAttachInfo);
            // For example, this gives "<base>/V5/media/<scanGuid>/rasterimage/<token>", which
            // matches the route of the scan-bound upload below.
            return new RasterImageUploadInfo { UploadUrl = GetMediaUploadUrl(scanGuid, token, RasterImageUploadType) };
        }

        /// <summary>
        /// Adds the uploaded image as a non-initial raster image under the scan given in the URL.
        /// It imports the image and inserts only that image, then answers with its computed summary
        /// container.
        /// </summary>
        [HttpPost]
        [Route("media/{scanGuid}/rasterimage/{token}")]
        [ActionName("UploadRasterImage")]
        [ResponseType(typeof(RasterImageAcquiredInfo))]
        public async Task<IHttpActionResult> UploadRasterImageData(Guid scanGuid, string token)
        {
            // The stored request does not record a scan Guid, so the scan comes only from the
            // route.
            var info = GetTmpAcquisitionData<RasterImageAttachInfo>(token);
            // Unlike the acquisition upload, the body is read before the scan is loaded or
            // checked.
            var imageData = await this.ReadBinaryContent();

            // The scan is fetched and then its whole tree is loaded. The children are taken from
            // the loaded tree.
            var scanModel = _mediaManager.LoadTree(_mediaManager.GetMediaModel<IScanModel>(scanGuid));
            var children = scanModel.GetAllChildrenModels().ToList();

            // A computed image may only be added to a scan whose children are all raster images
            // and which has exactly one initial image. The new image reuses that initial image's
            // descriptor.
            if (!children.All(mediaBaseModel => mediaBaseModel is IRasterImageModel))
            {
                throw new Exception("Cannot attach a computed image - not all children are raster images.");
            }

            // An empty scan passes the All check above, because All is true on an empty list. It
            // then fails here, since a count of 0 is not 1.
            if (children.Count(mediaBaseModel => mediaBaseModel.IsInitial) != 1)
            {
                throw new Exception("Cannot attach a computed image - exactly one initial images is required.");
            }

            // After the two checks, Single finds exactly one match. Every child is a raster image,
            // and exactly one of them is initial.
            var initialRasterImage = children.OfType<IRasterImageModel>().Single(rasterImageModel => rasterImageModel.IsInitial);
            // The new image takes its descriptor from the initial image, not from the request.
            var newRasterImageModel = _mediaFactory.CreateMediaModel<IRasterImageModel>(initialRasterImage.MediaDescriptor.LogicalName);
            newRasterImageModel.IsInitial = false;
            newRasterImageModel.Name = info.MediaName;
            newRasterImageModel.CreationTimeStamp = info.CreationTime;

            ((INewMediaBaseModel)scanModel).AddChild(newRasterImageModel);

            // Only AutoCorrAcquisitionInfo is optional here. ImageProcessingHints and
            // ExposureQuality are not mapped for computed images.
            var acquisitionInfo = new AcquisitionInfoS42();

            info.GeneralAcquisitionInfo.MapValuesTo(acquisitionInfo);
            info.OrientationMarker.MapValuesTo(acquisitionInfo);

            if (info.AutoCorrAcquisitionInfo != null)
            {
                info.AutoCorrAcquisitionInfo.MapValuesTo(acquisitionInfo);
            }

            // The header is built from the request's pixel width, height and pixel format. The
            // format is converted to a WPF pixel format, and the two remaining header arguments
            // are null.
            newRasterImageModel.Import(imageData, new RasterImageHeader(info.ImageHeader.PixelWidth, info.ImageHeader.PixelHeight, info.ImageHeader.PixelFormat.ToWpfPixelFormat(), null, null),
                new AcquisitionInfoSource(acquisitionInfo), false);

            ((INewMediaBaseModel)newRasterImageModel).Insert();
            // Only the new image is inserted and previewed. The rest of the scan tree is not saved
            // again, unlike the SaveTree calls used elsewhere.
            newRasterImageModel.CreateOrRefreshPreviewImage();

            // Sends an ImportFinishedNotification and passes WasTriggeredByUser unchanged. The
            // acquisition uploads send the negated value instead.
            _notificationSender.Inform(new ImportFinishedNotification(new[] { newRasterImageModel.Guid }, Guid.Empty, info.RequestingStationName, info.WasTriggeredByUser));

            // The container is looked up as a computed raster image container. Single throws
            // unless exactly one of them matches the new image Guid.
            var mediaSummaryContainers = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(newRasterImageModel.Guid), false).ToList();
            var container = mediaSummaryContainers.OfType<IComputedRasterImageContainer>().Single(computedRasterImageContainer =>
                computedRasterImageContainer.RasterImage.Guid == newRasterImageModel.Guid);

            // A scan stored under a path only has no patient; the patient info is then null.
            var patientGuid = scanModel.RootNode.Patient?.Guid;
            // The patient is read from the scan's root node. Its DTO comes straight from the data
            // service, without GetPatient's NotFound check.
            return Ok(new RasterImageAcquiredInfo { PatientInfo = patientGuid == null ? null : _patientConverter.ToAppServiceDto(_patientDataService.GetByGuid(patientGuid.Value), Request), RasterImageSummary = ToMediaInfo(patientGuid, container), ScanGuid = container.TryGetScan().Guid });
        }
        /// <summary>
        /// First volume acquisition call. The request is stored as given, and the returned URL
        /// points at UploadVolumeData.
        /// </summary>
        [HttpPost]
        [Route("media/volume")]
        [ActionName("CreateVolume")]
        public VolumeUploadInfo CreateVolume(VolumeAcquisitionInfo volumeAcquisitionInfo)
        {
            // For example, this gives "<base>/V5/media/volume/<token>" with a new "D" Guid token.
            var token = WriteTmpAcquisition(volumeAcquisitionInfo);
            return new VolumeUploadInfo { UploadUrl = GetMediaUploadUrl(token, VolumeUploadType) };
        }

        /// <summary>
        /// Second volume acquisition call. It checks the patient or path rule and the patient, then
        /// runs the save through the encoder queue. Finally it reads the new volume's summaries,
        /// builds the response and notifies.
        /// </summary>
        [HttpPost]
        [Route("media/volume/{token}")]
        [ActionName("UploadVolume")]
        [ResponseType(typeof(RasterImageAcquiredInfo))]
        public IHttpActionResult UploadVolumeData(string token)
        {
            // Invalid or unknown tokens end in BadRequest, as in the raster upload.
            var info = GetTmpAcquisitionData<VolumeAcquisitionInfo>(token);
            EnsurePatientOrPathAreGiven(info.Patient, info.MediaStoragePathWhenNoPatientIsGiven);

            IPatientModel patientModel = null;
            // As in the raster upload, the path decides: with no path the patient must exist and
            // must not be deleted.
            if (string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
            {
                patientModel = TryGetPatient(info.Patient);
                if (patientModel == null)
                {
                    return this.NotFound(string.Format("The patient with guid '{0}' was not found.", info.Patient));
                }
            }

            // Blocks on the queued encode until DoSaveVolume finishes, so the volume and its tree
            // are saved before summaries are read below. A failure inside the encode surfaces here
            // and no notification is sent.
            var volumeGuid = _volumeEncoderQueue.Encode(() => DoSaveVolume(info, patientModel)).Result;

            // The requesting station comes from the order named in the request. It is empty when
            // there is no OrderId.
            var order = TryGetOrder(info.OrderId);
            var requestingStation = order != null ? order.RequestingStation : string.Empty;

            var mediaSummaryContainers = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(volumeGuid), false).ToList();
            // Single throws unless exactly one volume container among the summaries matches the
            // returned Guid.
            var container = mediaSummaryContainers.OfType<IVolumeContainer>().Single(volumeContainer => volumeContainer.Volume.Guid == volumeGuid);

            // The response is built before the notification. A failure in GetPatient or
            // ToMediaInfo therefore stops the call before Inform runs.
            var result = Ok(new VolumeAcquiredInfo { PatientInfo = patientModel == null ? null : _patientConverter.ToAppServiceDto(GetPatient(patientModel.Guid), Request), VolumeSummary = ToMediaInfo(patientModel?.Guid, container), ScanGuid = container.Scan.Guid });

            // Same shape as the raster notification. The billing list holds the volume Guid only
            // when IsBillingRelevant is set, and the flag is the negation of WasTriggeredByUser.
            _notificationSender.Inform(new AcquisitionFinishedNotification(new[] { volumeGuid }, info.IsBillingRelevant ? new[] { volumeGuid } : new Guid[0], Guid.Empty, requestingStation, !info.WasTriggeredByUser, patientModel?.Guid));

            return result;
        }


        /// <summary>
        /// Builds a three-level tree: a generic "Scan" root, a scan of the requested descriptor
        /// under it, and the volume under that. The patient and the order are set on the root, and
        /// the whole tree is saved from the volume's root node.
        /// </summary>
        private async Task<Guid> DoSaveVolume(VolumeAcquisitionInfo info, IPatientModel patientModel)
        {
            // Both requested descriptors are looked up before the body is read.
            var scanMediaBaseDescriptor = _mediaBaseDescriptorManager.GetByLogicalName(info.ScanDescriptor);
            var volumeModelDescriptor = _mediaBaseDescriptorManager.GetByLogicalName(info.VolumeDescriptor);

            // The request body is read inside the queued work, so the volume bytes are read only
            // when the queue runs this delegate.
            var volumeData = await this.ReadBinaryContent();

            // The root always uses the descriptor with the logical name "Scan". The requested
            // ScanDescriptor is used only for the middle node.
            var scanMediaDescriptor = _mediaBaseDescriptorManager.GetByLogicalName("Scan");
            // The root of the tree, created from the descriptor named "Scan".
            var scanModel = _mediaFactory.CreateMediaModel<IScanModel>(scanMediaDescriptor.LogicalName);

            var volumeModel = _mediaFactory.CreateMediaModel<IVolumeModel>(volumeModelDescriptor.LogicalName);

            // The middle node uses the requested ScanDescriptor. The volume is added under it, so
            // the tree is root, then scan, then volume.
            var originalScanModel = _mediaFactory.CreateMediaModel<IScanModel>(scanMediaBaseDescriptor.LogicalName);
            ((INewMediaBaseModel)scanModel).AddChild(originalScanModel);
            ((INewMediaBaseModel)originalScanModel).AddChild(volumeModel);

            // Collects the request's acquisition sections into one AcquisitionInfoS42.
            // GeneralAcquisitionInfo, SpatialInformation and MaterialInformation are mapped
            // without a null check, and SimpleMaterialInformation only when present.
            var acquisitionInfo = new AcquisitionInfoS42();

            info.GeneralAcquisitionInfo.MapValuesTo(acquisitionInfo);
            info.SpatialInformation.MapValuesTo(acquisitionInfo);
            info.SimpleMaterialInformation?.MapValuesTo(acquisitionInfo);
            info.MaterialInformation.MapValuesTo(acquisitionInfo);

            // The volume Import takes the header first and the data last, the reverse order of the
            // raster Import.
            volumeModel.Import(info.VolumeHeader.ToFenterix(), new AcquisitionInfoSource(acquisitionInfo), volumeData, false);
            volumeModel.IsInitial = true;

            // The filtered regions are stored on the volume and passed on for a possible child
            // order.
            var affectedAnatomicRegions = ClassicRegionCollection.SafeBuild(AnatomicRegionFilter.FilterAnatomicRegions(info.AnatomicRegions));
            volumeModel.ClassicRegions = affectedAnatomicRegions;

            if (string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
            {
                // scanModel is the root, so its RootNode is the same root node that the volume's
                // SaveTree starts from below.
                scanModel.RootNode.SetPatient(patientModel);
            }
            else
            {
                scanModel.RootNode.ConfirmMediaHasNoPatient(info.MediaStoragePathWhenNoPatientIsGiven);
            }

            // The order is created with the root "Scan" descriptor rather than the volume
            // descriptor. Unlike the raster upload, no order states are set here.
            CreateChildOrderForMedia(info.OrderId, scanModel.RootNode, scanMediaDescriptor, affectedAnatomicRegions);

            // volumeModel.RootNode is the "Scan" root built above, so all three new nodes are
            // saved together. A preview is then built for each saved model.
            foreach (var mediaModel in volumeModel.RootNode.SaveTree())
            {
                mediaModel.CreateOrRefreshPreviewImage();
            }

            // UploadVolumeData uses this Guid to find the new volume's summaries.
            return volumeModel.Guid;
        }

        /// <summary>
        /// Returns null for a missing Guid, an unknown or deleted patient, or any exception (which
        /// is logged), so callers answer every one of these cases with NotFound.
        /// </summary>
        private IPatientModel TryGetPatient(Guid? patient)
        {
            try
            {
                if (!patient.HasValue)
                {
                    return null;
                }
                // Existence and the deleted flag are checked on the DTO first. The model is
                // requested from the patient manager only after that, and the manager may still
                // return null.
                var patientDto = _patientDataService.GetByGuid(patient.Value);
                if (patientDto == null || patientDto.IsDeleted)
                {
                    return null;
                }
                return _patientManager.TryGetPatient(patient.Value, false);
            }
            catch (Exception ex)
            {
                // Any exception from either lookup is logged here, and the caller sees only the
                // null.
                _logger.Error(string.Format("The patient with guid '{0}' was not found.", patient), ex);
                return null;
            }
        }

        /// <summary>
        /// Without an order, nothing is linked and null is returned. If media is already assigned
        /// to the order, a saved child order is created for the new media instead, so one order
        /// never carries two acquisitions.
        /// </summary>
        private IOrderModel CreateChildOrderForMedia(Guid? orderId, IMediaBaseModelRoot rootModel, IMediaBaseDescriptorModel descriptorModel, IEnumerable<string> affectedAnatomicRegions)
        {
            // TryGetOrder does not catch, so an exception from the order manager leaves the upload
            // here.
            var order = TryGetOrder(orderId);
            if (order == null)
            {
                return null;
            }

            IOrderModel newChildOrder;

            // The order key is reached through IAccessOrderModelKey and used to ask whether a
            // media is already tied to the order.
            var alreadyAssignedMedia = _mediaManager.TryGetMediaByOrderId(((IAccessOrderModelKey)order).Key);
            if (alreadyAssignedMedia != null)
            {
                // The child order is saved by the order manager with the given descriptor and
                // regions. Raster uploads pass the image descriptor, and volume uploads pass the
                // root "Scan" descriptor.
                newChildOrder = _orderManager.CreateSavedChildOrder(order, descriptorModel, affectedAnatomicRegions);
                _logger.Info($"While taking an acquisition, a duplicate assignment of a media to an order was detected. A copy of the order will created and assigned to the media. OrderID is {orderId}, alredady assigned media: {alreadyAssignedMedia.Guid} ({alreadyAssignedMedia.MediaDescriptor.LogicalName}), new media (root): {rootModel.Guid} ({rootModel.MediaDescriptor.LogicalName})");
            }
            else
            {
                // With no media linked yet, the order itself is set on the new root node.
                newChildOrder = order;
            }

            ((INewMediaBaseModel)rootModel).SetOrder(newChildOrder);
            // The raster upload advances the state of the returned order, which may be the child
            // order rather than the one named in the request.
            return newChildOrder;
        }

        /// <summary>
        /// Returns null only when no Guid is given. Otherwise it returns whatever GetOrderModel
        /// gives, and exceptions are passed on.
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
        /// Any exception, including one for a null order, is logged as a warning and turned into
        /// false. A failing state change never stops an upload. The message uses Guid.Empty when
        /// the order is null.
        /// </summary>
        private bool TrySetOrderModel(IOrderModel orderModel, OrderState orderState)
        {
            try
            {
                _orderManager.SetOrderState(orderModel, orderState);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Warn($"Trying to set order state for order {orderModel?.Guid ?? Guid.Empty} failed ", ex);
                return false;
            }
        }

		/// <summary>
		/// The token must be a Guid in "D" form before it is used as a directory name. This stops
		/// other strings from forming paths outside the temp directory.
		/// </summary>
		private T GetTmpAcquisitionData<T>(string token)
	    {
	        // "D" accepts only the hyphenated 8-4-4-4-12 form. A braced Guid or a 32-digit form
	        // without hyphens gets the same BadRequest as an unknown token.
	        if (!Guid.TryParseExact(token, "D", out _))
	        {
	            throw this.BadRequestException("No acquitition was found to upload data.");
	        }
	        var path = GetTempAcquisitionInfoFileName(token);
	        // A well-formed token that was never issued here, or whose directory was removed, has
	        // no file and gets BadRequest.
	        if (!File.Exists(path))
	        {
	            throw this.BadRequestException("No acquitition was found to upload data.");
	        }
	        var file = File.ReadAllBytes(path);
	        // The file holds the acquisition info JSON written by WriteTmpAcquisition. It is not
	        // deleted here, so the same token can be uploaded again.
	        return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(file));
	    }

	    /// <summary>
	    /// Stores the request as UTF-8 JSON in &lt;temp&gt;/&lt;token&gt;/header.json. The returned
	    /// token is the key that the upload call must present.
	    /// </summary>
	    private string WriteTmpAcquisition(object data)
	    {
            // The "D" format matches the check in GetTmpAcquisitionData, so every issued token
            // passes it.
            var token = Guid.NewGuid().ToString("D");
            var directory = GetTmpAcquisitionDirectoryName(token);
            var file = GetTempAcquisitionInfoFileName(token);
            // File.WriteAllBytes does not create directories, so the token directory is created
            // first.
            Directory.CreateDirectory(directory);
	        File.WriteAllBytes(file, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)));

            return token;
	    }

	    /// <summary>
	    /// Create and upload both build the path from the same share directory and the token. The
	    /// token is the only link between the two calls.
	    /// </summary>
	    private string GetTempAcquisitionInfoFileName(string token)
	    {
	        return Path.Combine(GetTmpAcquisitionDirectoryName(token), "header.json");
	    }

	    private string GetTmpAcquisitionDirectoryName(string token)
	    {
	        return Path.Combine(_mediaShare.GetAcquisitionTempDirectory(), token);
	    }

	    /// <summary>
	    /// Used only while building responses after the media has been saved. A patient missing at
	    /// that point gives NotFound although the media is already stored.
	    /// </summary>
	    private PatientDto GetPatient(Guid key)
		{
			var patient = _patientDataService.GetByGuid(key);
			if (patient == null)
            {
	            throw this.NotFoundException(key.ToString());
            }
			return patient;
		}

		private string GetMediaUploadUrl(string token, string uploadType)
		{
            // Gives for example "<base>/V5/media/rasterimage/<token>", which matches the route of
            // the upload action.
            return $"{_addressResolver.GetSecuredBaseAddress(Request)}/V5/media/{uploadType}/{token}";
		}

        /// <summary>
        /// For example, this gives
        /// "&lt;base&gt;/V5/media/&lt;scanGuid&gt;/rasterimage/&lt;token&gt;". The "D" format of
        /// the Guid matches the Guid route parameter of the scan-bound upload.
        /// </summary>
        private string GetMediaUploadUrl(Guid parentGuid, string token, string uploadType)
        {
            return $"{_addressResolver.GetSecuredBaseAddress(Request)}/V5/media/{parentGuid:D}/{uploadType}/{token}";
        }

        /// <summary>
        /// The category comes from the route, so the same request body registers a raster image
        /// descriptor here and a volume descriptor below.
        /// </summary>
        [HttpPost]
        [Route("media/descriptor/rasterimage")]
        [ActionName("RegisterRasterImageMediaDescriptor")]
        public HttpResponseMessage RegisterRasterImageMediaDescriptor(DescriptorRegistrationRequest request)
        {
            return TryRegisterMediaDescriptor(MediaCategory.RasterImage, request);
        }

        [HttpPost]
        [Route("media/descriptor/volume")]
        [ActionName("RegisterVolumeMediaDescriptor")]
        public HttpResponseMessage RegisterVolumeMediaDescriptor(DescriptorRegistrationRequest request)
        {
            return TryRegisterMediaDescriptor(MediaCategory.Volume, request);
        }

        /// <summary>
        /// Adds or updates localizations and the icon of an existing descriptor, named by its
        /// logical name in the request.
        /// </summary>
        [HttpPost]
        [Route("media/descriptor/update")]
        [ActionName("UpdateMediaDescriptor")]
        public HttpResponseMessage UpdateMediaDescriptor(DescriptorUpdateRequest request)
        {
            return TryUpdateMediaDescriptor(request);
        }

        /// <summary>
        /// Every exception, from validation, saving or icon decoding, becomes a 400 carrying the
        /// exception message. A success returns 200 with the new logical name.
        /// </summary>
        private HttpResponseMessage TryRegisterMediaDescriptor(MediaCategory mediaCategory, DescriptorRegistrationRequest request)
        {
            try
            {
                AssertRegistrationRequestIsValid(mediaCategory, request);

                var result = new DescriptorRegistrationResult(RegisterMediaDescriptorInternal(mediaCategory, request).LogicalName);
                return Request.CreateResponse(HttpStatusCode.OK, result);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, new HttpError(ex.Message));
            }
        }

        /// <summary>
        /// As in registration, any exception ends in a 400 with its message.
        /// </summary>
        private HttpResponseMessage TryUpdateMediaDescriptor(DescriptorUpdateRequest request)
        {
            try
            {
                AssertUpdateRequestIsValid(request);

                var result = new DescriptorUpdateResult(UpdateMediaDescriptorInternal(request).LogicalName);
                return Request.CreateResponse(HttpStatusCode.OK, result);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, new HttpError(ex.Message));
            }
        }

        /// <summary>
        /// The descriptor is saved before the icon is handled. If the icon fails to decode, the
        /// descriptor stays registered but the response is still a 400.
        /// </summary>
        private IMediaBaseDescriptorModel RegisterMediaDescriptorInternal(MediaCategory mediaCategory, DescriptorRegistrationRequest request)
        {
            var newModel = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(
                    request.LogicalName,
                    mediaCategory,
                    request.RegistrationMediaClassification.ToFenterix(),
                    true,
                    true,
                    request.DescriptorLocalizations.ToFenterix(),
                    request.ClassicTakeType, request.AnatomicRegions);

            _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(newModel);

            _logger.Info(string.Format("A new MediaBaseDescriptor '{0}' has been registered.", request.LogicalName));

            UpdateIconIfNotNull(request.LogicalName, request.Icon);

            return newModel;
        }

        /// <summary>
        /// The descriptor is saved only when at least one localization is given, and each
        /// localization is added or replaced by culture. A request with no localizations and no
        /// icon changes nothing and still returns 200. Null DescriptorLocalizations makes Any
        /// throw, which ends in a 400.
        /// </summary>
        private IMediaBaseDescriptorModel UpdateMediaDescriptorInternal(DescriptorUpdateRequest request)
        {
            var model = _mediaBaseDescriptorManager.GetByLogicalName(request.LogicalName);
            if (request.DescriptorLocalizations.Any())
            {
                foreach (var locConfig in request.DescriptorLocalizations)
                {
                    model.AddOrUpdateCulture(new MediaDescriptorLocalization(locConfig.Culture, locConfig.ShortName, locConfig.VerboseName));
                    _logger.Info(string.Format("MediaBaseDescriptor '{0}' has been updated: New localization for culture '{1}'", request.LogicalName, locConfig.Culture));
                }
                _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(model);
            }

            UpdateIconIfNotNull(request.LogicalName, request.Icon);

            return model;
        }

        /// <summary>
        /// A null icon leaves the stored icon as it is. Any non-null array is decoded and stored.
        /// </summary>
        private void UpdateIconIfNotNull(string logicalName, byte[] icon)
        {
            if (icon != null)
            {
                _mediaBaseDescriptorManager.UpdateIcon(logicalName, ToPngIcon(icon));
                _logger.Info(string.Format("MediaBaseDescriptor '{0}' has been updated: New icon", logicalName));
            }
        }

        /// <summary>
        /// The icon's WPF decoding in a method of its own, so that a request without an icon never
        /// loads a WPF type (under Mono, which has no WPF).
        /// </summary>
        private byte[] ToPngIcon(byte[] icon)
        {
            // Whatever format BitmapImage can decode is stored as PNG bytes.
            return ToBitmapImage(icon).ToPngStream().ToArray();
        }

        /// <summary>
        /// OnLoad decodes the whole image during EndInit, so the stream can be disposed before the
        /// image is used.
        /// </summary>
        private BitmapImage ToBitmapImage(byte[] array)
        {
            using (var ms = new MemoryStream(array))
            {
                var image = new BitmapImage();
                image.BeginInit();
                // CacheOption and StreamSource must be set between BeginInit and EndInit,
                // otherwise BitmapImage throws.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order: null request, duplicate name, classification, at least
        /// one localization, then name length. The duplicate lookup therefore runs before the
        /// length check sees the name.
        /// </summary>
        private void AssertRegistrationRequestIsValid(MediaCategory category, DescriptorRegistrationRequest request)
        {
            Assertion.NotNull(request, () => request);

            AssertDescriptorDoesntAlreadyExist(request.LogicalName);
            AssertClassificationMatchesCategory(category, request);

            // An empty localization list fails here, and a null one throws in Any. Either way
            // TryRegisterMediaDescriptor returns a 400.
            Assertion.IsTrue(request.DescriptorLocalizations.Any());
            AssertLogicalNameIsValid(request.LogicalName);
        }

        /// <summary>
        /// Updates check only for a null request and for a descriptor that already exists under the
        /// name.
        /// </summary>
        private void AssertUpdateRequestIsValid(DescriptorUpdateRequest request)
        {
            Assertion.NotNull(request, () => request);

            AssertDescriptorDoesAlreadyExist(request.LogicalName);
        }

        private void AssertLogicalNameIsValid(string logicalName)
        {
            // Throws on a null name, because Length is read before any null check.
            Assertion.IsTrue(logicalName.Length <= 255);
        }

        /// <summary>
        /// An image may take any classification; a volume only the volume classification. Other
        /// categories are not checked.
        /// </summary>
        private void AssertClassificationMatchesCategory(MediaCategory category, DescriptorRegistrationRequest request)
        {
            if (category == MediaCategory.Volume && request.RegistrationMediaClassification != RegistrationMediaClassification.ExtraoralXRayVolume)
            {
                // Thrown from System.Web and caught in TryRegisterMediaDescriptor, so the client
                // sees this message with status 400.
                throw new HttpRequestValidationException($"The given media classification '{request.RegistrationMediaClassification}' cannot be used with media category '{category}'");
            }
        }

        private void AssertDescriptorDoesntAlreadyExist(string logicalName)
        {
            // A descriptor found under the name blocks registration, and the message uses the
            // stored model's LogicalName.
            var model = _mediaBaseDescriptorManager.TryGetByLogicalName(logicalName);
            if (model != null)
            {
                throw new HttpRequestValidationException($"A media descriptor with logical name '{model.LogicalName}' already exists.");
            }
        }

        private void AssertDescriptorDoesAlreadyExist(string logicalName)
        {
            // An empty or null name is rejected before the lookup. The registration path does not
            // run this check.
            Assertion.NotNullOrEmpty(logicalName, () => logicalName);

            var model = _mediaBaseDescriptorManager.TryGetByLogicalName(logicalName);
            if (model == null)
            {
                throw new HttpRequestValidationException($"A media descriptor with logical name '{logicalName}' does not exist.");
            }
        }

        /// <summary>
        /// Changes only what the request gives. A null Rotation keeps the rotation. An
        /// AnatomicRegions object, once present, replaces the regions even when its list is empty.
        /// A LockException from fetching or saving is logged and becomes the Locked response, and
        /// the void result carries no body.
        /// </summary>
        [HttpPost]
        [Route("media/rasterImage/{mediaGuid}/data")]
        [ActionName("UpdateRasterImage")]
        public void UpdateRasterImage(Guid mediaGuid, RasterImageUpdateInfo updateInfo)
        {
            IRasterImageModel mediaModel;
            try
            {
                mediaModel = _mediaManager.GetMediaModel<IRasterImageModel>(mediaGuid);
            }
            catch (LockException ex)
            {
                _logger.Error(string.Format("Error getting medium for updating medium with guid <{0}>", mediaGuid), ex);
                throw this.LockedException();
            }

            // Load is outside both try blocks, so an exception from it is not turned into Locked.
            mediaModel.Load();

            if (updateInfo.Rotation.HasValue)
            {
                mediaModel.Rotation = updateInfo.Rotation.Value;
            }

            if (updateInfo.AnatomicRegions != null)
            {
                mediaModel.ClassicRegions = ClassicRegionCollection.SafeBuild(AnatomicRegionFilter.FilterAnatomicRegions(updateInfo.AnatomicRegions.AnatomicRegions));
            }

            try
            {
                // The whole tree is saved from the root, and previews are rebuilt for each saved
                // model, because a change to the image can affect the previews of models saved
                // with it.
                foreach (var media in mediaModel.RootNode.SaveTree())
                {
                    media.CreateOrRefreshPreviewImage();
                }
            }
            catch (LockException ex)
            {
                _logger.Error(string.Format("Error updating medium with guid <{0}>", mediaGuid), ex);
                throw this.LockedException();
            }
        }

        /// <summary>
        /// The Guid is fetched as a scan model even though the route says rasterImage. The new
        /// preview is built from raw pixels in the request and replaces the stored one.
        /// LockExceptions become Locked, and other exceptions pass through.
        /// </summary>
        [HttpPost]
        [Route("media/rasterImage/{mediaGuid}/replacepreview")]
        [ActionName("ReplacePreviewImage")]
        public void ReplacePreviewImage(Guid mediaGuid, PreviewImageUpdateInfo previewImageUpdateInfo)
        {
            IScanModel mediaModel;
            try
            {
                mediaModel = _mediaManager.GetMediaModel<IScanModel>(mediaGuid);
            }
            catch (LockException ex)
            {
                _logger.Error(string.Format("Error getting medium for replacing preview image for medium with guid <{0}>", mediaGuid), ex);
                throw this.LockedException();
            }

            try
            {
                // Creating the bitmap is inside the try, but only LockException is caught. A bad
                // buffer or size from BitmapSource.Create passes through unchanged.
                var previewImage = CreateNewPreviewImage(previewImageUpdateInfo);

                mediaModel.ReplacePreviewImage(previewImage);
            }
            catch (LockException ex)
            {
                _logger.Error(string.Format("Error replacing preview image for medium with guid <{0}>", mediaGuid), ex);
                throw this.LockedException();
            }
        }

        /// <summary>
        /// Rebuilds the stored preview of the model fetched as a scan. Lock errors while fetching
        /// or rebuilding become Locked.
        /// </summary>
        [HttpGet]
        [Route("media/rasterImage/{mediaGuid}/recreatepreview")]
        [ActionName("RecreatePreviewImage")]
        public void RecreatePreviewImage(Guid mediaGuid)
        {
            IScanModel mediaModel;
            try
            {
                mediaModel = _mediaManager.GetMediaModel<IScanModel>(mediaGuid);
            }
            catch (LockException ex)
            {
                _logger.Error(string.Format("Error upon getting medium for recreating preview image for medium with guid <{0}>", mediaGuid), ex);
                throw this.LockedException();
            }

            try
            {
                mediaModel.CreateOrRefreshPreviewImage();
            }
            catch (LockException ex)
            {
                _logger.Error(string.Format("Error recreating preview image for medium with guid <{0}>", mediaGuid), ex);
                throw this.LockedException();
            }
        }

        /// <summary>
        /// The buffer must hold at least Stride times Height bytes, and Stride must cover one row.
        /// For example, Width 100 in a 32-bit format needs a Stride of at least 400, and with
        /// Height 50 the buffer needs at least 20000 bytes. Otherwise BitmapSource.Create throws.
        /// </summary>
        private static BitmapSource CreateNewPreviewImage(PreviewImageUpdateInfo previewImageUpdateInfo)
        {
            return BitmapSource.Create(
                previewImageUpdateInfo.Width,
                previewImageUpdateInfo.Height,
                previewImageUpdateInfo.DpiX,
                previewImageUpdateInfo.DpiY,
                previewImageUpdateInfo.PixelFormat.ToWpfPixelFormat(),
                null,
                previewImageUpdateInfo.PreviewImage,
                previewImageUpdateInfo.Stride
                );
        }

        /// <summary>
        /// Every dependency is stored as given. The logger is asked for by the runtime type of this
        /// controller.
        /// </summary>
        public V5MediaServiceFacade(ILoggerService loggerService, IFindingDataService findingDataService, IPatientDataService patientDataService, IMediaBaseDataService mediaBaseDataService, IPatientManager patientManager, IChunkService chunkService, IExporterLocator exporterLocator, IMediaManager mediaManager, ISecuredWebApiAddressResolver addressResolver, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, IMediaFactory mediaFactory, IMediaShare mediaShare, PatientConverter patientConverter, IOrderManager orderManager, INotificationSender notificationSender, VolumeEncoderQueue volumeEncoderQueue, AcquisitionInfoGateway acquisitionInfoGateway, IVolumeHeaderDataGateway volumeHeaderDataGateway, IVolumeLoadSaveService mediaLoader)
        {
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
        /// Returns three fixed filter options. Their keys, display texts and "N/A" descriptions are
        /// set in code and do not change with resourceCulture.
        /// </summary>
        [HttpGet]
        [Route("media/filterOptions")]
        [ActionName("GetFilterOptions")]
        public FilterOption[] GetFilterOptions(string resourceCulture = null)
        {
            this.GetCurrentCulture(resourceCulture);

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

        [HttpGet]
        [Route("patient/{patientId}/media/{mediaGuid}_{containerHash}")]
        [ActionName("GetMediaOfPatient")]
        public HttpResponseMessage Get(Guid patientId, Guid mediaGuid, long containerHash, MediaFormat format = MediaFormat.png)
        {
            // The media must be in the patient's summary set, otherwise NotFound is returned. This
            // keeps one patient's route from serving another patient's media.
            if (!_mediaSummaryGateway.GetSummarySetByPatientGuid(patientId).Summaries.Select(mediaSummary => mediaSummary.Guid).Contains(mediaGuid))
            {
                throw this.NotFoundException(mediaGuid.ToString("D"));
            }

            // true requires the container to carry a patient Guid. The membership test above has
            // already tied the media to this patient.
            var container = GetMediaContainer(true, mediaGuid, containerHash);

            return GetResponse(container, format);
        }

        /// <summary>
        /// Serves media that has no patient. Media with a patient is reported as NotFound here and
        /// must be fetched through the patient route.
        /// </summary>
        [HttpGet]
        [Route("media/{mediaGuid}_{containerHash}")]
        [ActionName("GetMedia")]
        public HttpResponseMessage Get(Guid mediaGuid, long containerHash, MediaFormat format = MediaFormat.png)
        {
            var container = GetMediaContainer(false, mediaGuid, containerHash);

            return GetResponse(container, format);
        }

        /// <summary>
        /// Uses no hash. The scan Guid's summaries must contain exactly one container of the type
        /// chosen by the format, otherwise the result is NotFound. genericvolume looks for a volume
        /// container, and every other format looks for a raster image container.
        /// </summary>
        [HttpGet]
        [Route("media/qualitycheck/{mediaScanGuid}")]
        [ActionName("GetQualityCheckMedia")]
        public HttpResponseMessage GetQualityCheckMedia(Guid mediaScanGuid, MediaFormat format = MediaFormat.png)
        {
            var container = format == MediaFormat.genericvolume
                ? GetQualityCheckMediaContainer<IVolumeContainer>(mediaScanGuid)
                : GetQualityCheckMediaContainer<IRasterImageContainer>(mediaScanGuid);

            return GetResponse(container, format);
        }

        /// <summary>
        /// Turns one container into a response in the requested format. A preview comes from the
        /// stored preview file, png, jpg and tiff are exported from the loaded raster image, and
        /// genericvolume streams the volume file.
        /// </summary>
        private HttpResponseMessage GetResponse(IMediaSummaryContainer mediaSummaryContainer, MediaFormat format)
        {
            // A stored PNG snapshot takes priority over export, but only for Png requests on
            // raster images.
            var snapshot = TryGetSnapshot(format, mediaSummaryContainer);
            // Only a filteredpng request can get a stream here. When it does, the stored snapshot
            // is returned as PNG and nothing is exported.
            if (snapshot != null)
            {
                return snapshot.CreateResponse("image/png");
            }

            switch (format)
            {
                case MediaFormat.preview:
                    // Previews are stored files served as JPEG and need no raster model.
                    return HandlePreviewImageRequest(mediaSummaryContainer);

                case MediaFormat.png:
                // filteredpng without a stored filtered snapshot is served as the exported PNG too.
                case MediaFormat.filteredpng:
                    // The key such as ".png" selects the exporter. Export throws NotSupported for
                    // a container that is not a raster image.
                    return ExportToBitmap(mediaSummaryContainer, ".png").CreateResponse("image/png");

                case MediaFormat.jpg:
                    return ExportToBitmap(mediaSummaryContainer, ".jpg").CreateResponse("image/jpeg");

                case MediaFormat.tiff:
                    return ExportToBitmap(mediaSummaryContainer, ".tif").CreateResponse("image/tiff");

                case MediaFormat.genericvolume:
                    // Only volume containers are served. Others end in NotSupported inside
                    // ExportToGenericVolume.
                    return ExportToGenericVolume(mediaSummaryContainer).CreateResponse("application/octet-stream");

                default:
                    // Reached only for a MediaFormat value not handled above, and answered with
                    // BadRequest.
                    throw this.BadRequestException("format");
            }
        }

        private HttpResponseMessage HandlePreviewImageRequest(IMediaSummaryContainer mediaSummaryContainer)
        {
            // A container with no preview path gets a 500 with a text message instead of an image.
            if (string.IsNullOrEmpty(mediaSummaryContainer.Info.PreviewImagePath))
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "No preview image available for this media");
            }

            var file = _chunkService.LoadChunk(mediaSummaryContainer.Info.PreviewImagePath);
            return file.CreateResponse("image/jpeg");
        }

        private Stream TryGetSnapshot(MediaFormat format, IMediaSummaryContainer mediaSummaryContainer)
        {
            // Any other format returns null at once, so png and the rest are always exported
            // fresh.
            if (format != MediaFormat.filteredpng)
            {
                return null;
            }

            if (!(mediaSummaryContainer is IRasterImageContainer rasterImageContainer))
            {
                return null;
            }

            // The snapshot path is built from the media DTO. A missing DTO or a missing snapshot
            // file returns null, and GetResponse then falls back to the exported PNG.
            var mediaBaseDto = _mediaBaseDataService.GetByGuid(rasterImageContainer.RasterImage.Guid);
            if (mediaBaseDto == null)
            {
                return null;
            }

            var pngSnapshotPath = DtoExtensions.BuildSnapshotPath(mediaBaseDto);
            if (!_chunkService.Exists(pngSnapshotPath))
            {
                return null;
            }

            return _chunkService.LoadChunk(pngSnapshotPath);
        }

        [HttpGet]
        [Route("media/{mediaId}/displayInfo")]
        [ActionName("GetDisplayInfo")]
        public DisplayInfo GetDisplayInfo(Guid mediaId)
        {
            // The info is filled from three sources in turn: hints from the raw acquisition info,
            // exposure from the model's acquisition info, and rotation from the model.
            var displayInfo = new DisplayInfo();

            // A null model gives NotFound. It is loaded before the acquisition info is read.
            var model = _mediaManager.GetMediaModel<IRasterImageModel>(mediaId);
            if (model == null)
            {
                throw this.NotFoundException(mediaId.ToString("D"));
            }

            model.Load();

            // Media without a non-legacy acquisition info source gets NotSupported instead of
            // partial display info.
            var acquisitionInfoSource = _acquisitionInfoGateway.TryGetAcquisitionInfoSource(model);
            if (acquisitionInfoSource == null)
            {
                throw this.NotSupportedException($"No non legacy acquisition info for media with GUID {mediaId} was found.");
            }

            // The raw info is cast directly to AcquisitionInfoS42, so another raw type throws
            // InvalidCastException. Null hints leave ImageProcessingHints null.
            var imageProcessingHints = ((AcquisitionInfoS42)acquisitionInfoSource.RawAcquisitionInfo).ImageProcessingHints;
            displayInfo.ImageProcessingHints = imageProcessingHints?.ToAppServiceDto();

            // This casts nullable values to double, so a null High, Low, Optimum or Value throws
            // InvalidOperationException.
            if (model?.AcquisitionInfo?.ExposureMeterInfo != null)
            {
                displayInfo.ExposureQuality = new ExposureQuality
                {
                    High = (double) model.AcquisitionInfo?.ExposureMeterInfo?.High,
                    Low = (double) model.AcquisitionInfo?.ExposureMeterInfo?.Low,
                    Optimum = (double) model.AcquisitionInfo?.ExposureMeterInfo?.Optimum,
                    Value = (double) model.AcquisitionInfo?.ExposureMeterInfo?.Value,
                };
            }
            // Rotation is always copied, whether or not hints or exposure values exist.
            displayInfo.Rotation = model.Rotation;
            
            return displayInfo;
        }

        [HttpGet]
        [Route("media/qualitycheck/{scanGuid}/acquisitionInfo")]
        [ActionName("GetQualityCheckAcquisitionInfo")]
        public AccumulatedAcquisitionInfo GetQualityCheckAcquisitionInfo(Guid scanGuid)
        {
            // The NotFound that DoGetAcquisitionInfo may throw is caught below as well and
            // replaced by the generic NotFound after it has been logged.
            try
            {
                // Uses the first summary inside the single raster container. Any failure is logged
                // and ends in NotFound.
                var scanId = GetQualityCheckMediaContainer<IRasterImageContainer>(scanGuid).GetContainingSummaries()
                 .FirstOrDefault()?.Guid;
                if (scanId != null)
                {
                    var id = scanId.Value;
                    {
                        // No patient Guid is passed, so the patient check in DoGetAcquisitionInfo
                        // is skipped for quality-check requests.
                        return DoGetAcquisitionInfo(null, id);
                    }
                }
                else
                {
                    _logger.Error($"An error occurred while trying to get the AccumulatedAcquisitionInfo for the given scanGuid '{scanGuid}'.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"An error occurred while trying to get the AccumulatedAcquisitionInfo for the given scanGuid '{scanGuid}':", ex);
            }
            // Reached when no summary Guid was found or when anything above threw. Both cases give
            // the same NotFound.
            throw this.NotFoundException($"An error occurred while trying to get the AccumulatedAcquisitionInfo for the given scanGuid '{scanGuid}'");
        }

        [HttpGet]
        [Route("patient/{patientGuid}/media/{mediaGuid}/acquisitionInfo")]
        [ActionName("GetAcquisitionInfo")]
        public AccumulatedAcquisitionInfo GetAcquisitionInfo(Guid patientGuid, Guid mediaGuid)
        {
            // The patient Guid enforces the ownership check inside DoGetAcquisitionInfo.
            return DoGetAcquisitionInfo(patientGuid, mediaGuid);
        }
        
        [HttpGet]
        [Route("patient/{patient}/media")]
        [ActionName("MediaList")]
        public MediaInfo[] MediaList(Guid patient)
        {
            // An unknown or deleted patient gives NotFound before any summaries are read.
            var patientDo = _patientDataService.GetByGuid(patient);
            if (patientDo == null || patientDo.IsDeleted)
            {
                throw this.NotFoundException($"The patient with guid '{patient}' was not found.");
            }

            var summarySet = _mediaSummaryGateway.GetSummarySetByPatientGuid(patientDo.Guid);
            var containers = _mediaSummaryContainerBuilder.BuildContainer(summarySet, false);
            // Only containers that are selectable by the user and visible under the deletion-state
            // filter with false are listed. Each one gets URLs on the patient route.
            return containers.Where(mediaSummaryContainer => mediaSummaryContainer.IsSelectableByUser() && mediaSummaryContainer.IsVisibleByDeletionState(false))
                .Select(mediaSummaryContainer => ToMediaInfo(patient, mediaSummaryContainer)).ToArray();
        }

        /// <summary>
        /// Builds three URLs: the preview URL with "?format=preview", the media URL with no format
        /// (so the route's png default applies), and the acquisition info URL. The last is
        /// "&lt;base&gt;/V5/patient/&lt;patient&gt;/media/&lt;media&gt;/acquisitionInfo" when a
        /// patient is given, and empty otherwise.
        /// </summary>
        private MediaInfo ToMediaInfo(Guid? patientId, IMediaSummaryContainer container)
        {
            return container.ToAppServiceDto(
                    GetMediaUrl(patientId, container, MediaFormat.preview),
                    GetMediaUrl(patientId, container),
                    patientId.HasValue ? string.Format("{0}/V5/patient/{1}/media/{2:D}/acquisitionInfo", _addressResolver.GetSecuredBaseAddress(Request), patientId.Value, container.Info.Guid) : string.Empty,
                    _findingDataService);
        }

        [HttpGet]
        [Route("media/{mediaId}/header")]
        [ActionName("GetMediaHeader")]
        public AppServices.V5.Types.Media.VolumeHeader GetMediaHeader(Guid mediaId)
        {
	        // The header is a nullable value, so the fields are read through Value. With no header
	        // this action returns null, not a NotFound.
	        var volumeHeader = _volumeHeaderDataGateway.TryLoadVolumeHeader(mediaId);
			if (volumeHeader != null)
			{
				return new AppServices.V5.Types.Media.VolumeHeader
				{
					BitsPerVoxel = volumeHeader.Value.BitsPerVoxel,
					DataBitsPerVoxel = volumeHeader.Value.DataBitsPerVoxel,
					VoxelCountX = volumeHeader.Value.VoxelCountX,
					VoxelCountY = volumeHeader.Value.VoxelCountY,
					VoxelCountZ = volumeHeader.Value.VoxelCountZ,
					VoxelSizeX = volumeHeader.Value.VoxelSizeX,
					VoxelSizeY = volumeHeader.Value.VoxelSizeY,
					VoxelSizeZ = volumeHeader.Value.VoxelSizeZ
				};
			}
			return null;
        }

        private AccumulatedAcquisitionInfo DoGetAcquisitionInfo(Guid? patientGuid, Guid mediaGuid)
        {
            // The media is fetched as a base model for the patient check and the acquisition info.
            // It is fetched again as a raster image for rotation and exposure.
            var mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(mediaGuid);
            // A non-raster media yields a null rasterImage, so the fields below that use
            // rasterImage are left null.
            var rasterImage = _mediaManager.GetMediaModel<IRasterImageModel>(mediaGuid);

            // Only the raster model is loaded, and only when it exists.
            rasterImage?.Load();

            // When a patient Guid is given, media belonging to another patient, or to no patient,
            // is reported as not found.
            if (patientGuid.HasValue && mediaModel.RootNode.Patient?.Guid != patientGuid)
            {
                // Thrown only when a patient Guid was given and does not match the root node's
                // patient. A root node without a patient counts as a mismatch.
                throw this.NotFoundException(mediaGuid.ToString("D"));
            }

            var acquisitionInfoSource = _acquisitionInfoGateway.TryGetAcquisitionInfoSource(mediaModel);
            if (acquisitionInfoSource == null)
            {
                throw this.NotSupportedException($"No non legacy acquisition info for media with GUID {mediaGuid} was found.");
            }

            // The mapped AcquisitionInfo fills most of the result, while the hints come from
            // RawAcquisitionInfo below.
            var acquisitionInfo = acquisitionInfoSource.AcquisitionInfo;

            AppServices.V5.Types.Media.ImageProcessingHints imageProcessingHints = null;

            try
            {
                // A failure here, such as a raw info of another type, is logged. The hints stay
                // null and the rest of the result is still returned.
                imageProcessingHints = ((AcquisitionInfoS42)acquisitionInfoSource?.RawAcquisitionInfo).ImageProcessingHints?.ToAppServiceDto();
            }
            catch (Exception ex)
            {
                _logger.Error("Couldn't retrieve ImageProcessingHints from AcquisitionInfo", ex);
            }

            // Several fields are renamed: AcquisitionDriver becomes DeviceDriverSoftwareVersion,
            // SoftwareVersion becomes DeviceFirmwareVersion, SequenceID becomes SequenceId and
            // Producer becomes Vendor. JawForm maps Regular and Pointed by name, and any other
            // value maps to Angular. TempleWidth maps Small and Medium by name, and any other
            // value maps to Large. A null in either stays null.
            var acquisitionInfoV5 = new AccumulatedAcquisitionInfo()
            {
                GeneralAcquisitionInfo = new AppServices.V5.Types.Media.GeneralAcquisitionInfo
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
                    JawForm = acquisitionInfo.General.JawForm.HasValue
                        ? acquisitionInfo.General.JawForm == FenterixJawFormEnum.Regular
                            ? AppServices.V5.Types.Media.JawFormEnum.Regular
                            : acquisitionInfo.General.JawForm == FenterixJawFormEnum.Pointed ? AppServices.V5.Types.Media.JawFormEnum.Pointed : AppServices.V5.Types.Media.JawFormEnum.Angular
                        : (AppServices.V5.Types.Media.JawFormEnum?)null,
                    SequenceId = acquisitionInfo.General.SequenceID,
                    TempleWidth = acquisitionInfo.General.TempleWidth.HasValue
                        ? acquisitionInfo.General.TempleWidth == FenterixTempleWidthEnum.Small
                            ? AppServices.V5.Types.Media.TempleWidthEnum.Small
                            : acquisitionInfo.General.TempleWidth == FenterixTempleWidthEnum.Medium ? AppServices.V5.Types.Media.TempleWidthEnum.Medium : AppServices.V5.Types.Media.TempleWidthEnum.Large
                        : (AppServices.V5.Types.Media.TempleWidthEnum?)null,
                    TripodPosition = acquisitionInfo.General.TripodPosition,
                    TubeSerial = acquisitionInfo.General.TubeSerial,
                    XRayTubeCurrent = acquisitionInfo.General.XRayTubeCurrent,
                    XRayTubeVoltage = acquisitionInfo.General.XRayTubeVoltage,
                    Vendor = acquisitionInfo.General.Producer
                },
                AutoCorrAcquisitionInfo = acquisitionInfo.AutoCorr.AutoCal == null
                    ? null
                    : new AppServices.V5.Types.Media.AutoCorrAcquisitionInfo
                    {
                        AutoCal = (double) acquisitionInfo.AutoCorr.AutoCal
                    },
                SpatialInformation = acquisitionInfo.VolumeSpecific != null && acquisitionInfo.VolumeSpecific.SpatialInformation != null
                    ? acquisitionInfo.VolumeSpecific.SpatialInformation.ToAppServiceDto()
                    : null,
                OrientationMarker = !acquisitionInfo.OrientationMarkers.Any()
                    ? null
                    : new AppServices.V5.Types.Media.OrientationMarker
                    {
                        LRMark = acquisitionInfo.OrientationMarkers[0].LRMark,
                        LogicalPosition = acquisitionInfo.OrientationMarkers[0].LogicalPosition.ToAppServiceDto()
                    },
                SimpleMaterialInformation = acquisitionInfo.VolumeSpecific?.SimpleMaterialInformation == null
                    ? null
                    : new AppServices.V5.Types.Media.SimpleMaterialInformation
                    {
                        StructureOffset = acquisitionInfo.VolumeSpecific.SimpleMaterialInformation.StructureOffset
                    },
                MaterialInformation = acquisitionInfo.VolumeSpecific?.MaterialInformation.Select(mi =>
                    new AppServices.V5.Types.Media.MaterialInformation(mi.DeveloperReadableName, mi.AttenuationAt50KeV, mi.Mean,
                        mi.Sigma)).ToArray() ?? new AppServices.V5.Types.Media.MaterialInformation[0],
                Rotation = rasterImage?.Rotation,
                ImageProcessingHints = imageProcessingHints,
                ExposureQuality = rasterImage?.AcquisitionInfo?.ExposureMeterInfo == null
                    ? null
                    : new ExposureQuality
                    {
                        High = (double) rasterImage.AcquisitionInfo?.ExposureMeterInfo?.High,
                        Low = (double) rasterImage.AcquisitionInfo?.ExposureMeterInfo?.Low,
                        Optimum = (double) rasterImage.AcquisitionInfo?.ExposureMeterInfo?.Optimum,
                        Value = (double) rasterImage.AcquisitionInfo?.ExposureMeterInfo?.Value
                    }
            };

            // The optional sections are handled as follows. AutoCorr is null when AutoCal is null.
            // SpatialInformation needs VolumeSpecific. Only the first orientation marker is
            // returned, and none when the list is empty. Without VolumeSpecific the materials are
            // an empty array. Exposure values are cast to double, so a null member throws
            // InvalidOperationException.
            return acquisitionInfoV5;
        }

        /// <summary>
        /// The patient route only serves media that has a patient, and the plain route only media
        /// that has none. Outsourced media returns Moved.
        /// </summary>
        private IMediaSummaryContainer GetMediaContainer(bool mediaShouldHavePatient, Guid mediaGuid, long containerHash)
        {
            var mediaSummaryContainer = GetMediaContainer(mediaGuid, containerHash);

            // Outsourced media is rejected as Moved before the patient rule is checked.
            if (mediaSummaryContainer.Info.IsOutsourced)
            {
                throw this.MovedException(mediaGuid.ToString("D"));
            }

            if (mediaShouldHavePatient)
            {
                // The patient route requires a patient Guid on the container.
                if (!mediaSummaryContainer.Info.PatientGuid.HasValue)
                {
                    throw this.NotFoundException(mediaGuid.ToString("D"));
                }
            }

            if (!mediaShouldHavePatient)
            {
                // The plain route rejects any container that carries a patient Guid.
                if (mediaSummaryContainer.Info.PatientGuid.HasValue)
                {
                    throw this.NotFoundException(mediaGuid.ToString("D"));
                }
            }

            return mediaSummaryContainer;
        }

        private IMediaSummaryContainer GetMediaContainer(Guid mediaGuid, long mediaSummaryContainerHash)
        {
            // The hash must equal that of one container built from the media's summaries, so a URL
            // with a stale hash gets NotFound.
            var container = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(mediaGuid), false).FirstOrDefault(
                mediaSummaryContainer => mediaSummaryContainer.Info.Hash == mediaSummaryContainerHash);
            if (container != null)
            {
                return container;
            }
            // The message carries both the Guid and the hash that were not found together.
            throw this.NotFoundException($"key = {mediaGuid} hash = {mediaSummaryContainerHash}");
        }

        /// <summary>
        /// Single throws when there are zero or several containers of the type. That exception is
        /// caught and turned into NotFound.
        /// </summary>
        private IMediaSummaryContainer GetQualityCheckMediaContainer<TType>(Guid scanModelGuid) where TType : IMediaSummaryContainer
        {
            try
            {
                // Single throws for zero containers of TType as well as for two or more, and the
                // catch below turns both cases into NotFound.
                var container = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(scanModelGuid), false).ToList()
                        .OfType<TType>().Single();
                if(container != null)
                {
                    return container;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("An exception was caught in GetQualityCheckMediaContainer:", ex);
            }

            throw this.NotFoundException($"key = {scanModelGuid}");
        }

        /// <summary>
        /// For example, without a patient this gives
        /// "&lt;base&gt;/V5/media/&lt;guid&gt;_&lt;hash&gt;", and with one
        /// "&lt;base&gt;/V5/patient/&lt;patient&gt;/media/&lt;guid&gt;_&lt;hash&gt;". Both match
        /// the two Get routes.
        /// </summary>
        private string GetMediaUrl(Guid? patientId, IMediaSummaryContainer container, MediaFormat? mediaFormat = null)
        {
            // The format is written using the enum name, for example "?format=preview".
            var formatAsParameter = mediaFormat != null ? "?format=" + mediaFormat : string.Empty;
            if (!patientId.HasValue)
            {
                return $"{_addressResolver.GetSecuredBaseAddress(Request)}/V5/media/{container.Info.Guid.ToString("D")}_{container.Info.Hash}" + formatAsParameter;
            }
            return $"{_addressResolver.GetSecuredBaseAddress(Request)}/V5/patient/{patientId.Value.ToString("D")}/media/" + $"{container.Info.Guid.ToString("D")}_{container.Info.Hash}" + formatAsParameter;
        }

        /// <summary>
        /// The key such as ".png", ".jpg" or ".tif" selects the exporter and is passed to it as the
        /// format.
        /// </summary>
        private Stream ExportToBitmap(IMediaSummaryContainer mediaSummaryContainer, string fileFormat)
        {
            return DoExportImage(mediaSummaryContainer, fileFormat);
        }

        private Stream DoExportImage(IMediaSummaryContainer mediaSummaryContainer, string fileFormatKey)
        {
            // ToMediaModel throws NotSupported for any container that is not a raster image, so
            // png, jpg and tiff of a volume fail here.
            var mediaModel = ToMediaModel(mediaSummaryContainer);

            // Mirroring and rotation are applied, and markers are then added, before export, so
            // exported files show the image as it is displayed.
            var image = mediaModel.MirrorAndRotate();
            image = new MirroringMarkerProcessor(mediaModel, image).RasterImage;

            // The exporter returned for the key is cast directly to IRasterImageFileExporter, so
            // another exporter type throws InvalidCastException.
            var imageStream = ((IRasterImageFileExporter)_exporterLocator.GetExporter(fileFormatKey))
                .Export(image.PixelData, image.Header, fileFormatKey, mediaModel, true);

            // Rewinds the stream so the response is sent from its start.
            imageStream.Position = 0;
            return imageStream;
        }

        private Stream ExportToGenericVolume(IMediaSummaryContainer mediaSummaryContainer)
        {
            // Only volume containers can be exported as genericvolume.
            if (!(mediaSummaryContainer is IVolumeContainer volumeContainer))
            {
                throw this.NotSupportedException("Only volume images are supported.");
            }

            var mediaBaseGuid = volumeContainer.Volume.Guid;
            // The file path and file type come from the stored DTO. A missing DTO gives NotFound.
            var mediaBaseDto = _mediaBaseDataService.GetByGuid(mediaBaseGuid);
            if (mediaBaseDto == null)
            {
                throw this.NotFoundException(mediaBaseGuid.ToString());
            }

            var volumeKind = GetVolumeKind(mediaBaseDto);
            switch (volumeKind)
            {
                case VolumeKind.XgVolume:
                    // XG volumes are loaded from a main path derived from the stored file path and
                    // file type, and other volumes from the file path directly.
                    var xgMainPath =
                        _mediaLoader.TryGetVolumeMainPath(mediaBaseDto.FilePath, mediaBaseDto.FileType);
                    return _mediaLoader.LoadXGVolume(xgMainPath, false);
                case VolumeKind.ThirdPartyVolume:
                    throw this.NotSupportedException("Third party volumes cannot be loaded.");
                case VolumeKind.StandardVolume:
                    return _mediaLoader.LoadVolume(mediaBaseDto.FilePath, false);
                default:
                    throw this.NotSupportedException("Volume cannot be loaded.");
            }
        }

        /// <summary>
        /// Decides how a stored volume is loaded for export.
        /// </summary>
        internal enum VolumeKind
        {
            XgVolume,
            ThirdPartyVolume,
            StandardVolume
        }

        /// <summary>
        /// For example, a FileType of "XG.Volume" followed by any suffix gives XgVolume, while a
        /// null or other FileType gives StandardVolume, unless the descriptor is
        /// "XRay3D.Volume.3rdParty".
        /// </summary>
        private static VolumeKind GetVolumeKind(MediaBaseDto mediaBaseDto)
        {
            // The descriptor name is checked first, so a third-party volume is rejected even when
            // its FileType starts with "XG.Volume".
            if (mediaBaseDto.Descriptor.LogicalName == "XRay3D.Volume.3rdParty")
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
        /// Turns a raster image container into the loaded raster model from its tree, so that
        /// export sees loaded pixel data. Any other container gives NotSupported.
        /// </summary>
        private IRasterImageModel ToMediaModel(IMediaSummaryContainer mediaSummaryContainer)
        {
            if (!(mediaSummaryContainer is IRasterImageContainer))
            {
                throw this.NotSupportedException("Only raster images are supported.");
            }

            // The container's Guid is fetched as a raster model, and that model's tree is then
            // loaded.
            var rasterImageModel = _mediaManager.GetMediaModel<IRasterImageModel>(mediaSummaryContainer.Info.Guid);
            // Loads the whole tree and picks the matching raster image from it, so the returned
            // model is the loaded one.
            return _mediaManager.LoadTree(rasterImageModel)
                .GetSelfAndAllChildrenModels().OfType<IRasterImageModel>().Single(imageModel => imageModel.Guid == rasterImageModel.Guid);
        }
    }
}
