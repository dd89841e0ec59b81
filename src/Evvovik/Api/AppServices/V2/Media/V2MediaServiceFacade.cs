/*
 * Serves media over a Web API and accepts new media in two steps. Reads return a stored preview or
 * a PNG, JPEG or TIFF export, a patient's media list, or mapped acquisition metadata. A container
 * is found again from the media GUID and container hash that every media URL carries. Uploads of
 * raster images, computed raster images and volumes first write the request's JSON description to
 * header.json in a folder named by a new token under the media share's temp directory, and hand
 * back an upload URL with that token. The second call reads the file back by token and reads the
 * binary body. It then builds and saves a media tree, sends a notification and returns a summary
 * from the summary gateway and container builder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Newtonsoft.Json;

using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Api.AppServicesTools.Framework;
using Evvovik.MediaStorage;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Api.AppServices.V2.Types.Media;
using Evvovik.Api.AppServices.V2.Patients;
using JawFormEnum = Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum;
using TempleWidthEnum = Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum;

namespace Evvovik.Api.AppServices.V2.Media
{
    /// <summary>
    /// Every route below sits under "v2". This matches the "/v2/..." segment that GetMediaUrl and
    /// GetMediaUploadUrl append to the resolved base address.
    /// </summary>
    [RoutePrefix("v2")]
    public class V2MediaServiceFacade : ApiController
    {
        private readonly IFindingDataService _findingDataService;
        private readonly IPatientDataService _patientDataService;
        private readonly IPatientManager _patientManager;
        private readonly PatientConverter _patientConverter;
        private readonly IChunkService _chunkService;
        private readonly IExporterLocator _exporterLocator;
        private readonly IMediaManager _mediaManager;
        private readonly IWebApiAddressResolver _addressResolver;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IMediaFactory _mediaFactory;
        private readonly IMediaShare _mediaShare;
        private readonly IOrderManager _orderManager;
        private readonly INotificationSender _notificationSender;
        private readonly VolumeEncoderQueue _volumeEncoderQueue;
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;

        /// <summary>
        /// The gateway returns summary sets by media or patient GUID, and the builder groups them
        /// into containers. Together they back lookups, listings and the summaries returned after
        /// each upload.
        /// </summary>
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        /// <summary>
        /// These strings are the upload-type segment of the URLs from GetMediaUploadUrl. They must
        /// match the literal segments of the upload routes "media/rasterimage/{token}" and
        /// "media/volume/{token}", or the returned URL will not reach the upload action.
        /// </summary>
        private const string RasterImageUploadType = "rasterimage";
        private const string VolumeUploadType = "volume";

        public V2MediaServiceFacade(IFindingDataService findingDataService, IPatientDataService patientDataService, 
            IPatientManager patientManager, IChunkService chunkService, IExporterLocator exporterLocator, 
            IMediaManager mediaManager, IWebApiAddressResolver addressResolver, 
            IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, IMediaFactory mediaFactory, IMediaShare mediaShare,
            PatientConverter patientConverter,
            IOrderManager orderManager, INotificationSender notificationSender, VolumeEncoderQueue volumeEncoderQueue, AcquisitionInfoGateway acquisitionInfoGateway)
        {
            _findingDataService = findingDataService;
            _patientDataService = patientDataService;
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
        }

        /// <summary>
        /// Gets the preview image of a media.
        /// </summary>
        [HttpGet]
        [Route("patient/{patientId}/media/{mediaId}_{containerHash}")]
        [ActionName("GetMediaOfPatient")]
        public HttpResponseMessage Get(Guid patientId, Guid mediaId, long containerHash,
                                        [FromUri] MediaFormat format = MediaFormat.preview)
        {
            // The media must appear in the patient's summary set, otherwise NotFound is thrown.
            // DoGet then also requires the container itself to carry a patient GUID.
            if(!_mediaSummaryGateway.GetSummarySetByPatientGuid(patientId).Summaries.Select(m => m.Guid).Contains(mediaId))
            {
                throw this.NotFoundException(mediaId.ToString("D"));
            }

            return DoGet(true, mediaId, containerHash, format);
        }

        /// <summary>
        /// Gets the preview image of a media.
        /// </summary>
        [HttpGet]
        [Route("media/{mediaId}_{containerHash}")]
        [ActionName("GetMedia")]
        public HttpResponseMessage Get(Guid mediaId, long containerHash, [FromUri] MediaFormat format = MediaFormat.preview)
        {
            // Passing false makes DoGet refuse any media that has a patient, so patient media is
            // only served on the patient route.
            return DoGet(false, mediaId, containerHash, format);
        }

        /// <summary>
        /// Resolves the container from mediaId and hash, refuses outsourced media, checks that
        /// patient presence matches the route used, then streams the requested format.
        /// </summary>
        private HttpResponseMessage DoGet(bool mediaShouldHavePatient, Guid mediaId, long containerHash, MediaFormat format)
        {
            var mediaContainer = GetMediaContainer(mediaId, containerHash);

            // Outsourced media is answered with a Moved error before any content is loaded.
            if(mediaContainer.Info.IsOutsourced)
            {
                throw this.MovedException(mediaId.ToString("D"));
            }

            // Together these two checks give one route per kind of media. A media with a patient
            // requested on "media/{id}_{hash}" gets NotFound, and so does a patient-less media
            // reached through a patient route.
            if(mediaShouldHavePatient)
            {
                if(!mediaContainer.Info.PatientGuid.HasValue)
                {
                    throw this.NotFoundException(mediaId.ToString("D"));
                }
            }

            if(!mediaShouldHavePatient)
            {
                if(mediaContainer.Info.PatientGuid.HasValue)
                {
                    throw this.NotFoundException(mediaId.ToString("D"));
                }
            }

            switch (format)
            {
                //PreviewImage
                case MediaFormat.preview:
                    // With no stored preview path, a default JPEG is read from the Resources
                    // folder beside the executing assembly. Otherwise the preview chunk comes from
                    // the chunk service. Either stream becomes the response body.
                    return string.IsNullOrEmpty(mediaContainer.Info.PreviewImagePath)
                            ? File.OpenRead(Path.GetDirectoryName(GetType().Assembly.Location) + @"\Resources\DefaultPreviewImage.jpg").CreateResponse("image/jpeg")
                            : _chunkService.LoadChunk(mediaContainer.Info.PreviewImagePath).CreateResponse("image/jpeg");
                //PNG
                case MediaFormat.png:
                    // Export formats go through the exporter registered for the extension key.
                    // ToMediaModel throws NotSupported for any container that is not a raster
                    // image, so other media can only be fetched as preview.
                    return ExportToBitmap(mediaContainer, ".png").CreateResponse("image/png");
                //JPEG
                case MediaFormat.jpg:
                    return ExportToBitmap(mediaContainer, ".jpg").CreateResponse("image/jpeg");
                //TIFF
                case MediaFormat.tiff:
                    return ExportToBitmap(mediaContainer, ".tif").CreateResponse("image/tiff");
                // Only preview, PNG, JPEG and TIFF are served; unknown values are rejected.
                default:
                    throw this.BadRequestException("format");
            }
        }

        [HttpGet]
        [ActionName("GetAcquisitionInfo")]
        [Route("patient/{patientId}/media/{mediaId}/acquisitionInfo")]
        public AccumulatedAcquisitionInfo GetAcquisitionInfo(Guid patientId, Guid mediaId)
        {
            // The model is loaded by media GUID alone, and ownership is checked against the
            // patient of its root node.
            var modelLookingFor = _mediaManager.GetMediaModel<IMediaBaseModel>(mediaId);
            // A root patient that differs from the route's patientId is answered with NotFound, so
            // acquisition info is only given through the owning patient.
            if (modelLookingFor.RootNode.Patient.Guid != patientId)
            {
                throw this.NotFoundException(mediaId.ToString("D"));
            }

            // A null source means there is no acquisition info this endpoint can map. It is
            // answered with NotSupported rather than NotFound.
            var source = _acquisitionInfoGateway.TryGetAcquisitionInfoSource(modelLookingFor);
            if(source == null)
            {
                throw this.NotSupportedException(string.Format("No non legacy acquisition info for media with GUID {0} was found.", mediaId));
            }

            var info = source.GetAcquisitionInfo();
            var toReturn = new AccumulatedAcquisitionInfo();
            // Besides copying fields, this renames some: AcquisitionDriver becomes
            // DeviceDriverSoftwareVersion and SoftwareVersion becomes DeviceFirmwareVersion. The
            // JawForm mapping is Regular→Regular, Pointed→Pointed and any other value→Angular.
            // TempleWidth maps Small and Medium by name and any other value to Large. A null
            // source value stays null in both cases.
            toReturn.GeneralAcquisitionInfo = new GeneralAcquisitionInfo
            {
                AcquisitionDateTime = info.General.AcquisitionDateTime,
                Hardware = info.General.Hardware,
                AcquisitionWasInterrupted = info.General.AcquisitionWasInterrupted,
                CameraSerial = info.General.CameraSerial,
                DeviceDriverSoftwareVersion = info.General.AcquisitionDriver,
                DeviceFirmwareVersion = info.General.SoftwareVersion,
                DeviceSerial = info.General.DeviceSerial,
                DiaphragmSerial = info.General.DiaphragmSerial,
                ExposureTime = info.General.ExposureTime,
                ForheadBrace = info.General.ForheadBrace,
                ImageAreaDoseProduct = info.General.ImageAreaDoseProduct,
                ImageProcessingSoftwareVersion = info.General.ImageProcessingSoftwareVersion,
                JawForm = info.General.JawForm.HasValue
                              ? (info.General.JawForm == VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Regular ?
                                    JawFormEnum.Regular : (info.General.JawForm == VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Pointed ? JawFormEnum.Pointed : JawFormEnum.Angular))
                              : (JawFormEnum?)null,
                Region = info.General.Region,
                SequenceId = info.General.SequenceID,
                TakeType = info.General.TakeType,
                TempleWidth = info.General.TempleWidth.HasValue
                                  ? (info.General.TempleWidth == VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Small
                                        ? TempleWidthEnum.Small
                                        : (info.General.TempleWidth == VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Medium ? TempleWidthEnum.Medium : TempleWidthEnum.Large))
                                  : (TempleWidthEnum?)null,
                TripodPosition = info.General.TripodPosition,
                TubeSerial = info.General.TubeSerial,
                XRayTubeCurrent = info.General.XRayTubeCurrent,
                XRayTubeVoltage = info.General.XRayTubeVoltage
            };

            // Optional sections become null when absent. AutoCorr is only set when AutoCal has a
            // value, and spatial and material info only when VolumeSpecific and the matching
            // member exist.
            toReturn.AutoCorrAcquisitionInfo = !info.AutoCorr.AutoCal.HasValue ? null : new AutoCorrAcquisitionInfo { AutoCal = info.AutoCorr.AutoCal.Value };
            toReturn.SpatialInformation = info.VolumeSpecific == null || info.VolumeSpecific.SpatialInformation == null ? null : info.VolumeSpecific.SpatialInformation.ToAppServiceDto();
            // Only the first orientation marker is returned and any further markers are dropped.
            // An empty list gives null.
            toReturn.OrientationMarker = info.OrientationMarkers.Any()
                                              ? new OrientationMarker
                                                    {
                                                        LRMark = info.OrientationMarkers[0].LRMark,
                                                        LogicalPosition = info.OrientationMarkers[0].LogicalPosition.ToAppServiceDto()
                                                    }
                                              : null;

            toReturn.SimpleMaterialInformation = info.VolumeSpecific == null || info.VolumeSpecific.SimpleMaterialInformation == null
                     ? null
                     : new SimpleMaterialInformation
                           {
                               StructureOffset = info.VolumeSpecific.SimpleMaterialInformation.StructureOffset,
                           };

            return toReturn;
        }

        [HttpGet]
        [ActionName("MediaList")]
        [Route("patient/{patient}/media")]
        public MediaInfo[] MediaList(Guid patient)
        {
            // The patient is checked through the data service first, so an unknown GUID gives
            // NotFound instead of an empty array.
            var patients = _patientDataService.GetByGuid(patient);
            if (patients == null)
            {
                throw this.NotFoundException("Patient: " + patient);
            }

            // Containers are built with onlySelectables false and then filtered with
            // IsSelectableByUser. The list therefore holds only user-selectable containers, each
            // given URLs under this patient.
            return _mediaSummaryContainerBuilder
                .BuildContainer(_mediaSummaryGateway.GetSummarySetByPatientGuid(patients.Guid), onlySelectables: false)
                .Where(it => it.IsSelectableByUser())
                .Select(it => ToMediaInfo(patient, it))
                .ToArray();
        }

        private MediaInfo ToMediaInfo(Guid? patientId, IMediaSummaryContainer container)
        {
            // Both the preview URL (with "?format=preview") and the plain URL are built. The
            // acquisition-info URL is only filled when a patient is known, because its route
            // requires a patient id. Without one it is an empty string.
            return container.ToAppServiceDto(
                GetMediaUrl(patientId, container, MediaFormat.preview),
                GetMediaUrl(patientId, container),
                patientId.HasValue ? string.Format("{0}/v2/patient/{1}/media/{2}/acquisitionInfo", _addressResolver.GetBaseAddress(Request), patientId.Value, container.Info.Guid.ToString("D")) : string.Empty,
                _findingDataService);
        }

        [HttpPost]
        [ActionName("CreateRasterImage")]
        [Route("media/rasterimage")]
        public RasterImageUploadInfo CreateRasterImage(RasterImageAcquisitionInfo rasterImageAcquisitionInfo)
        {
            // Only this step validates the request. The upload step trusts whatever the header
            // file contains.
            rasterImageAcquisitionInfo.Assert();

            // Nothing is created in the media store yet. The returned URL, for example
            // "{base}/v2/media/rasterimage/{token}", leads to UploadRasterImageData(string).
            var token = WriteTmpAcquisition(rasterImageAcquisitionInfo);

            return new RasterImageUploadInfo { UploadUrl = GetMediaUploadUrl(token, V2MediaServiceFacade.RasterImageUploadType) };
        }

        [HttpPost]
        [ActionName("UploadRasterImage")]
        [Route("media/rasterimage/{token}")]
        [ResponseType(typeof(RasterImageAcquiredInfo))]
        public async Task<IHttpActionResult> UploadRasterImageData(string token)
        {
            // Throws BadRequest when the token is not a GUID or its header file no longer exists.
            var info = GetTmpAcquisitionData<RasterImageAcquisitionInfo>(token);

            // Exactly one of patient and storage path may be set. When the path is set,
            // patientModel stays null and the image is saved without a patient.
            EnsurePatientOrPathAreGiven(info);

            IPatientModel patientModel = null;

            if (string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
            {
                // An unknown patient returns 404 before the request body is read.
                patientModel = TryGetPatient(info.Patient);
                if (patientModel == null)
                {
                    return NotFound();
                }
            }

            // The binary body is read only after the checks above have passed.
            var imageData = await this.ReadBinaryContent();

            // The image descriptor's logical name selects the raster image model, and the scan
            // descriptor selects its parent. Adding the image as a child of the scan puts both
            // into one tree, which SaveTree later persists together.
            var mediaBaseDescriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(info.ImageDescriptor);
            var rasterImageModel = _mediaFactory.CreateMediaModel<IRasterImageModel>(mediaBaseDescriptorModel.LogicalName);

            var scanDescriptor = _mediaBaseDescriptorManager.GetByLogicalName(info.ScanDescriptor);
            var scanModel = _mediaFactory.CreateMediaModel<IScanModel>(scanDescriptor.LogicalName);
            scanModel.AddChild(rasterImageModel);

            // General info and the orientation marker are always mapped into the new acquisition
            // info. Auto-correction info is only mapped when the request carries it.
            var newAcquisitionInfo = new AcquisitionInfoS42();
            info.GeneralAcquisitionInfo.MapValuesTo(newAcquisitionInfo);
            info.OrientationMarker.MapValuesTo(newAcquisitionInfo);
            if (info.AutoCorrAcquisitionInfo != null)
            {
                info.AutoCorrAcquisitionInfo.MapValuesTo(newAcquisitionInfo);
            }
            rasterImageModel.Import(imageData, info.ImageHeader.ToFenterix(),
                new AcquisitionInfoSource(newAcquisitionInfo));
            // Marking the image initial matters later: AttachComputedRasterImage requires exactly
            // one initial image under a scan.
            rasterImageModel.IsInitial = true;

            // The root gets either the patient or a confirmed patient-less storage path, matching
            // the XOR rule checked above.
            if (string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
            {
                rasterImageModel.RootNode.SetPatient(patientModel);
            }
            else
            {
                rasterImageModel.RootNode.ConfirmMediaHasNoPatient(info.MediaStoragePathWhenNoPatientIsGiven);
            }

            // The order is assigned on the scan root before saving. With no OrderId, TryGetOrder
            // returns null and no order is set.
            AssignOrderToMedia(info.OrderId, scanModel.RootNode);

            // The order is looked up again here only for its requesting station. Without an order,
            // the notification carries an empty string.
            var order = TryGetOrder(info.OrderId);
            var requestingStation = order != null ? order.RequestingStation : string.Empty;

            // Summaries are queried only after this save, because the container lookup below reads
            // persisted data.
            rasterImageModel.RootNode.SaveTree();

            // The billing list holds the image GUID only when IsBillingRelevant is set, and is an
            // empty array otherwise. The last argument is the negation of WasTriggeredByUser.
            _notificationSender.Inform(new AcquisitionFinishedNotification(
                new[] { rasterImageModel.Guid }, info.IsBillingRelevant ? new[] { rasterImageModel.Guid } : new Guid[0], Guid.Empty,
                requestingStation, !info.WasTriggeredByUser)
            );

            // Single requires exactly one raster image container for the new GUID. Zero or several
            // matches throw InvalidOperationException after the media is already saved.
            var rasterImageContainer = _mediaSummaryContainerBuilder
                .BuildContainer(_mediaSummaryGateway.GetSummarySet(rasterImageModel.Guid), onlySelectables: false)
                .ToList()
                .OfType<IRasterImageContainer>()
                .Single(it => it.RasterImage.Guid == rasterImageModel.Guid);

            // PatientInfo is null for a patient-less image. In that case ToMediaInfo builds the
            // plain "v2/media" URLs and an empty acquisition-info URL.
            return Ok(new RasterImageAcquiredInfo
                      {
                          PatientInfo = patientModel == null ? null : _patientConverter.ToAppServiceDto(GetPatient(patientModel.Guid), Request),
                          RasterImageSummary = ToMediaInfo(patientModel?.Guid, rasterImageContainer),
                          ScanGuid = rasterImageContainer.TryGetScan().Guid
                      });
        }

        /// <summary>
        /// The root must be cast to INewMediaBaseModel to reach SetOrder. When no order is found,
        /// the root is left unchanged.
        /// </summary>
        private void AssignOrderToMedia(Guid? orderId, IMediaBaseModelRoot rootModel)
        {
            var orderModel = TryGetOrder(orderId);
            if (orderModel != null)
            {
                ((INewMediaBaseModel)rootModel).SetOrder(orderModel);
            }
        }

        private IOrderModel TryGetOrder(Guid? orderId)
        {
            if (!orderId.HasValue)
            {
                return null;
            }

            return _orderManager.GetOrderModel(orderId.Value);
        }

        /// <summary>
        /// Returns null for a null GUID and for a GUID the data service does not know. Otherwise it
        /// returns the patient manager's model, called with false as its second argument.
        /// </summary>
        private IPatientModel TryGetPatient(Guid? patient)
        {
            if (patient.HasValue)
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
        /// Throws when both or neither of the two are given. A storage path that is null, empty or
        /// whitespace counts as not given, so a patient with a path of "   " passes.
        /// </summary>
        private static void EnsurePatientOrPathAreGiven(RasterImageAcquisitionInfo info)
        {
            if (info.Patient.HasValue && !string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven)
                || !info.Patient.HasValue && string.IsNullOrWhiteSpace(info.MediaStoragePathWhenNoPatientIsGiven))
            {
                throw new Exception("Patient or MediaStoragePathWhenNoPatientIsGiven must be given (XOR).");
            }
        }

        [HttpPost]
        [ActionName("AttachComputedRasterImage")]
        [Route("media/{scanGuid}/rasterimage")]
        public RasterImageUploadInfo AttachComputedRasterImage(Guid scanGuid, RasterImageAttachInfo rasterImageAttachInfo)
        {
            // As in CreateRasterImage, the request is validated here, and the returned URL carries
            // the scan GUID: "{base}/v2/media/{scanGuid}/rasterimage/{token}".
            rasterImageAttachInfo.Assert();

            var token = WriteTmpAcquisition(rasterImageAttachInfo);

            return new RasterImageUploadInfo { UploadUrl = GetMediaUploadUrl(scanGuid, token, V2MediaServiceFacade.RasterImageUploadType) };
        }

        [HttpPost]
        [ActionName("UploadRasterImage")]
        [Route("media/{scanGuid}/rasterimage/{token}")]
        [ResponseType(typeof(RasterImageAcquiredInfo))]
        public async Task<IHttpActionResult> UploadRasterImageData(Guid scanGuid, string token)
        {
            // The scan comes from the route's scanGuid. The header file does not store it.
            var info = GetTmpAcquisitionData<RasterImageAttachInfo>(token);

            var imageData = await this.ReadBinaryContent();

            var foundMediaModel = _mediaManager.GetMediaModel<IScanModel>(scanGuid);
            // The whole tree is loaded so that every existing child can be checked before the new
            // image is added.
            var loadedTree = _mediaManager.LoadTree(foundMediaModel);

            var allChildrenModels = loadedTree.GetAllChildrenModels().ToList();

            // Every child must be a raster image and exactly one must be initial. A scan holding
            // one initial image and one computed image passes. A scan holding a volume, or two
            // initial images, is refused with a plain Exception.
            if (!allChildrenModels.All(it => it is IRasterImageModel))
            {
                throw new Exception("Cannot attach a computed image - not all children are raster images.");
            }

            if (!(allChildrenModels.Count(it => it.IsInitial) == 1))
            {
                throw new Exception("Cannot attach a computed image - exactly one initial images is required.");
            }

            var modelBase = allChildrenModels.OfType<IRasterImageModel>().Single(it => it.IsInitial);
            // The computed image reuses the initial image's descriptor. It is not initial, and its
            // name and timestamp come from the request.
            var newRasterImageModel = _mediaFactory.CreateMediaModel<IRasterImageModel>(modelBase.MediaDescriptor.LogicalName);
            newRasterImageModel.IsInitial = false;
            newRasterImageModel.Name = info.MediaName;
            newRasterImageModel.CreationTimeStamp = info.CreationTime;

            loadedTree.AddChild(newRasterImageModel);

            var newAcquisitionInfo = new AcquisitionInfoS42();
            info.GeneralAcquisitionInfo.MapValuesTo(newAcquisitionInfo);
            info.OrientationMarker.MapValuesTo(newAcquisitionInfo);
            if (info.AutoCorrAcquisitionInfo != null)
            {
                info.AutoCorrAcquisitionInfo.MapValuesTo(newAcquisitionInfo);
            }
            // The header is built from pixel width, height and the pixel format converted by
            // ToWpfPixelFormat, with its last two arguments null. Unlike the acquisition path,
            // only the new model is stored here, through Insert, instead of saving the whole tree.
            newRasterImageModel.Import(imageData,
                new RasterImageHeader(info.ImageHeader.PixelWidth, info.ImageHeader.PixelHeight, info.ImageHeader.PixelFormat.ToWpfPixelFormat(), null, null),
                new AcquisitionInfoSource(newAcquisitionInfo));
            ((INewMediaBaseModel)newRasterImageModel).Insert();

            // The preview is created after Insert, so the new model already exists in the store
            // when its preview is generated.
            newRasterImageModel.CreateOrRefreshPreviewImage();


            // The requesting station comes from the request, not from an order. WasTriggeredByUser
            // is passed unchanged, while the acquisition notifications pass it negated.
            _notificationSender.Inform(new ImportFinishedNotification(
                new[] { newRasterImageModel.Guid }, Guid.Empty,
                info.RequestingStationName, info.WasTriggeredByUser)
            );

            // Only IComputedRasterImageContainer entries are considered. Exactly one must match
            // the new GUID, or Single throws.
            var rasterImageContainer = _mediaSummaryContainerBuilder
                .BuildContainer(_mediaSummaryGateway.GetSummarySet(newRasterImageModel.Guid), onlySelectables: false)
                .ToList()
                .OfType<IComputedRasterImageContainer>()
                .Single(it => it.RasterImage.Guid == newRasterImageModel.Guid);

            // A scan stored under a path only has no patient; the patient info is then null.
            var patientGuid = loadedTree.RootNode.Patient?.Guid;
            // PatientInfo is loaded straight from the data service. When the scan has no patient,
            // the URLs are built without a patient segment.
            return Ok(new RasterImageAcquiredInfo
            {
                PatientInfo = patientGuid == null ? null : _patientConverter.ToAppServiceDto(_patientDataService.GetByGuid(patientGuid.Value), Request),
                RasterImageSummary = ToMediaInfo(patientGuid, rasterImageContainer),
                ScanGuid = rasterImageContainer.TryGetScan().Guid
            });
        }

        [HttpPost]
        [ActionName("CreateVolume")]
        [Route("media/volume")]
        public VolumeUploadInfo CreateVolume(VolumeAcquisitionInfo volumeAcquisitionInfo)
        {
            // No Assert is called on volume requests; the description is stored as received.
            var token = WriteTmpAcquisition(volumeAcquisitionInfo);

            return new VolumeUploadInfo { UploadUrl = GetMediaUploadUrl(token, V2MediaServiceFacade.VolumeUploadType) };
        }

        [HttpPost]
        [ActionName("UploadVolume")]
        [Route("media/volume/{token}")]
        [ResponseType(typeof(RasterImageAcquiredInfo))]
        public async Task<IHttpActionResult> UploadVolumeData(string token)
        {
            var info = GetTmpAcquisitionData<VolumeAcquisitionInfo>(token);

            // A volume upload has no path alternative. An unknown or missing patient always gives
            // 404.
            var patientModel = TryGetPatient(info.Patient);
            if (patientModel == null)
            {
                return NotFound();
            }

            // The save runs through the volume encoder queue. Result blocks this request until
            // DoSaveVolume's task has completed and returns the new volume GUID. The body is read
            // inside that queued work.
            var volumeGuid = _volumeEncoderQueue.Encode(() => DoSaveVolume(info, patientModel)).Result;
            
            var order = TryGetOrder(info.OrderId);
            var requestingStation = order != null ? order.RequestingStation : string.Empty;

            // The summary is built after the save has completed. Single requires exactly one
            // volume container with the new GUID.
            var volumeSummary = _mediaSummaryContainerBuilder
                .BuildContainer(_mediaSummaryGateway.GetSummarySet(volumeGuid), onlySelectables: false)
                .OfType<IVolumeContainer>()
                .Single(it => it.Volume.Guid == volumeGuid);

            // The response is built before the notification is sent. A failure while building it
            // therefore means no notification is sent.
            var toReturn = Ok(new VolumeAcquiredInfo
            {
                PatientInfo = _patientConverter.ToAppServiceDto(GetPatient(patientModel.Guid), Request),
                VolumeSummary = ToMediaInfo(patientModel.Guid, volumeSummary),
                ScanGuid = volumeSummary.Scan.Guid
            });

            // The billing list holds the volume GUID only when IsBillingRelevant is set. The last
            // flag is the negation of WasTriggeredByUser.
            _notificationSender.Inform(new AcquisitionFinishedNotification(
                new[] { volumeGuid }, info.IsBillingRelevant ? new[] { volumeGuid } : new Guid[0],
                Guid.Empty, requestingStation, !info.WasTriggeredByUser)
            );

            return toReturn;
        }

        private async Task<Guid> DoSaveVolume(VolumeAcquisitionInfo info, IPatientModel patientModel)
        {
            // Builds a three-level tree: an outer scan using the fixed "Scan" descriptor, an inner
            // scan using the request's ScanDescriptor, and the volume beneath it.
            var scanMediaBaseDescriptor = _mediaBaseDescriptorManager.GetByLogicalName(info.ScanDescriptor);

            var volumeModelDescriptor = _mediaBaseDescriptorManager.GetByLogicalName(info.VolumeDescriptor);


            var imageData = await this.ReadBinaryContent();

            var scanModelDescriptor = _mediaBaseDescriptorManager.GetByLogicalName("Scan");
            var scanModel = _mediaFactory.CreateMediaModel<IScanModel>(scanModelDescriptor.LogicalName);
            var volumeModel = _mediaFactory.CreateMediaModel<IVolumeModel>(volumeModelDescriptor.LogicalName);

            var innerScanModel = _mediaFactory.CreateMediaModel<IScanModel>(scanMediaBaseDescriptor.LogicalName);

            scanModel.AddChild(innerScanModel);
            innerScanModel.AddChild(volumeModel);

            // Spatial information is always mapped. Simple material information is only mapped
            // when the request carries it.
            var newAcquisitionInfo = new AcquisitionInfoS42();
            info.GeneralAcquisitionInfo.MapValuesTo(newAcquisitionInfo);
            info.SpatialInformation.MapValuesTo(newAcquisitionInfo);
            if (info.SimpleMaterialInformation != null)
            {
                info.SimpleMaterialInformation.MapValuesTo(newAcquisitionInfo);
            }

            volumeModel.Import(info.VolumeHeader.ToFenterix(), new AcquisitionInfoSource(newAcquisitionInfo), imageData);
            volumeModel.IsInitial = true;

            // The patient is set on the outer root, and the order is assigned to the same root.
            // SaveTree, called from the volume's root, then persists the whole tree.
            scanModel.RootNode.SetPatient(patientModel);

            AssignOrderToMedia(info.OrderId, scanModel.RootNode);

            volumeModel.RootNode.SaveTree();

            return volumeModel.Guid;
        }

        private T GetTmpAcquisitionData<T>(string token)
        {
            Guid tokenGuid;
            // The token must parse in "D" form (32 hex digits in 8-4-4-4-12 hyphenated groups).
            // Only GUID-shaped strings are therefore combined into the temp folder path.
            if (!Guid.TryParseExact(token, "D", out tokenGuid))
            {
                throw this.BadRequestException("No acquitition was found to upload data.");
            }

            var acquisitionInfoFileName = GetTempAcquisitionInfoFileName(token);
            if (!File.Exists(acquisitionInfoFileName))
            {
                throw this.BadRequestException("No acquitition was found to upload data.");
            }

            // The file is decoded as UTF-8 and deserialized into T, which must be the type written
            // by the matching create step. The file is left in place after reading.
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(File.ReadAllBytes(acquisitionInfoFileName)));
        }

        private string WriteTmpAcquisition(object data)
        {
            // A fresh GUID names both the token and the folder, so each create call gets its own
            // header.json.
            var token = Guid.NewGuid().ToString("D");
            var tempDirectoryName = GetTmpAcquisitionDirectoryName(token);
            var acquisitionInfoFileName = GetTempAcquisitionInfoFileName(token);

            Directory.CreateDirectory(tempDirectoryName);
            // The description is stored as UTF-8 JSON, which is what GetTmpAcquisitionData
            // decodes.
            File.WriteAllBytes(acquisitionInfoFileName, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)));

            return token;
        }

        private string GetTempAcquisitionInfoFileName(string token)
        {
            return Path.Combine(GetTmpAcquisitionDirectoryName(token), "header.json");
        }

        private string GetTmpAcquisitionDirectoryName(string token)
        {
            // Every token folder sits directly under the media share's acquisition temp directory.
            return Path.Combine(_mediaShare.GetAcquisitionTempDirectory(), token);
        }

        /// <summary>
        /// Gets patient model by guid.
        /// </summary>
        /// <param name="key">The primary key.</param>
        /// <returns>Patient model</returns>
        private PatientDto GetPatient(Guid key)
        {
            // Returns the data-service DTO. An unknown GUID throws NotFound instead of returning
            // null, unlike TryGetPatient.
            var model = _patientDataService.GetByGuid(key);

            if (model == null)
            {
                throw this.NotFoundException(key.ToString());
            }

            return model;
        }

        private IMediaSummaryContainer GetMediaContainer(Guid key, long mediaSummaryContainerHash)
        {
            // A summary set can yield several containers, and the hash from the URL picks the one
            // meant. The first container with a matching hash wins.
            var container = _mediaSummaryContainerBuilder
                .BuildContainer(_mediaSummaryGateway.GetSummarySet(key), onlySelectables: false)
                .FirstOrDefault(it => it.Info.Hash == mediaSummaryContainerHash);

            if (container != null)
            {
                return container;
            }

            // A miss throws NotFound with the text of an anonymous object holding the key and the
            // hash.
            throw this.NotFoundException(new { key, mediaSummaryContainerHash }.ToString());
        }

        private string GetMediaUrl(Guid? patientId, IMediaSummaryContainer container, MediaFormat? mediaFormat = null)
        {
            // The enum's name is appended, so preview gives "?format=preview", which the FromUri
            // format binding reads back.
            var subPath = mediaFormat.HasValue ? "?format=" + mediaFormat : string.Empty;

            if (!patientId.HasValue)
            {
                // Without a patient this gives "{base}/v2/media/{guid}_{hash}", which is served by
                // the patient-less Get.
                return string.Format("{0}/v2/media/{1}_{2}" + subPath,
                                     _addressResolver.GetBaseAddress(Request), container.Info.Guid.ToString("D"), container.Info.Hash);
            }

            // With a patient this gives "{base}/v2/patient/{pid}/media/{guid}_{hash}", which
            // matches the patient route's "{mediaId}_{containerHash}" template.
            return string.Format("{0}/v2/patient/{1}/media/{2}_{3}" + subPath,
                                _addressResolver.GetBaseAddress(Request),
                                patientId.Value.ToString("D"), container.Info.Guid.ToString("D"), container.Info.Hash);
        }

        private string GetMediaUploadUrl(string token, string uploadType)
        {
            // For example "{base}/v2/media/volume/{token}" for a volume.
            return string.Format("{0}/v2/media/{1}/{2}", _addressResolver.GetBaseAddress(Request), uploadType, token);
        }

        private string GetMediaUploadUrl(Guid parentGuid, string token, string uploadType)
        {
            // For example "{base}/v2/media/{scanGuid}/rasterimage/{token}" when attaching to a
            // scan.
            return string.Format("{0}/v2/media/{1}/{2}/{3}", _addressResolver.GetBaseAddress(Request), parentGuid.ToString("D"), uploadType, token);
        }

        private Stream ExportToBitmap(IMediaSummaryContainer mediaSummaryContainer, string fileFormat)
        {
            // The extension string is the key that selects the exporter and is also passed on to
            // Export.
            return DoExportImage(mediaSummaryContainer, fileFormat);
        }

        private Stream DoExportImage(IMediaSummaryContainer mediaSummaryContainer, string fileFormatKey)
        {
            var rasterImageModel = ToMediaModel(mediaSummaryContainer);

            // The exporter found for the key is cast to a raster image file exporter before use.
            var rasterImageFileExporter = (IRasterImageFileExporter)_exporterLocator.GetExporter(fileFormatKey);
            var rasterImage = rasterImageModel.GetDefaultSourceInstance().RasterImage;

            var stream = rasterImageFileExporter.Export(rasterImage.PixelData, rasterImage.Header,
                                                        fileFormatKey, rasterImageModel, true);

            // The stream is rewound so the response reads from its start after the exporter has
            // written to it.
            stream.Position = 0;

            return stream;
        }

        private IRasterImageModel ToMediaModel(IMediaSummaryContainer mediaSummaryContainer)
        {
            // Non-raster containers are refused with NotSupported, which limits PNG, JPEG and TIFF
            // exports to raster images.
            if(!(mediaSummaryContainer is IRasterImageContainer))
            {
                throw this.NotSupportedException("Only raster images are supported.");
            }

            var modelLookingFor = _mediaManager.GetMediaModel<IRasterImageModel>(mediaSummaryContainer.Info.Guid);

            // The media's tree is loaded, and the raster image model with the same GUID is taken
            // from the node itself and all its descendants. Single requires exactly one match.
            var foundItems = _mediaManager.LoadTree(modelLookingFor).GetSelfAndAllChildrenModels()
                                               .OfType<IRasterImageModel>()
                                               .Where(it => it.Guid == modelLookingFor.Guid)
                                               .ToList();

            return foundItems.Single();
        }
    }
}
