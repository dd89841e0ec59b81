/*
 * Exposes viewset operations under v5/viewset, requiring HTTPS and the shared authenticator. It
 * lists templates; reads, creates, updates and deletes viewset instances; and resolves sensor
 * guidance images. Handlers load the scan by its Guid through the media manager and convert
 * between app-service DTOs and internal metadata DTOs. Checks and changes are handed to the
 * viewset mutation service. GetSensorGuideImageUrl returns a link whose last segment
 * GetSensorGuideImage then serves as a cached PNG.
 */
namespace Evvovik.Api.AppServices.V5.Viewset {
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Web.Http;
    using AppServicesTools;
    using AppServicesTools.Framework;
    using AppServicesTools.Validation;
    using Common.Internal;
    using Media;
    using Types.Media;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.Viewset;
    using VelnoLin.Business.Model.AnatomicRegion;
    using VelnoLin.Business.Model.Contracts;
    using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
    using VelnoLin.Business.OrderManagement.Contracts;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Data.Dto.Viewsets;
    using VelnoLin.Data.Services.Contracts.Viewsets;
    using VelnoLin.Fundamentals.Authentication;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Communication;
    using VelnoLin.Tools.Types;
    using Evvovik.Exposure.Common.Viewsets;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

    [RoutePrefix(Constants.VersionRoutePrefix + "/viewset")]
    [SidexisLinkAuthenticator(Constants.BasicAuthenticatorName)]
    [RequireHttps]
    public class V5ViewsetController : ApiController {
        /// <summary>
        /// All of these are set once by the constructor; since controllers are registered per
        /// request, they live for a single request.
        /// </summary>
        readonly IPatientManager _patientManager;
        readonly IMediaManager _mediaManager;
        readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        readonly IMediaFactory _mediaFactory;
        readonly IOrderManager _orderManager;
        readonly IViewsetDataService _viewsetDataService;
        readonly IViewsetRepository _viewsetRepository;
        readonly IViewsetMutationService _viewsetMutationService;
        readonly ISecuredWebApiAddressResolver _addressResolver;

        public V5ViewsetController(
            IPatientManager patientManager,
            IMediaManager mediaManager,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager,
            IMediaFactory mediaFactory,
            IOrderManager orderManager,
            IViewsetDataService viewsetDataService,
            IViewsetRepository viewsetRepository,
            IViewsetMutationService viewsetMutationService,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            ISecuredWebApiAddressResolver addressResolver) {
            _patientManager = patientManager;
            _mediaManager = mediaManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _mediaFactory = mediaFactory;
            _orderManager = orderManager;
            _viewsetDataService = viewsetDataService;
            _viewsetRepository = viewsetRepository;
            _viewsetMutationService = viewsetMutationService;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _addressResolver = addressResolver;
        }

        [HttpGet]
        [Route("")]
        [ActionName("GetViewsetTemplateInfos")]
        public ViewsetTemplateInfo[] GetViewsetTemplates(string resourceCulture = null) {
            // The optional resourceCulture parameter feeds culture resolution, and the result
            // localizes the descriptor names in the returned DTOs.
            var culture = this.GetCurrentCulture(resourceCulture);
            // Each configured template is converted in configuration order; an empty template list
            // yields an empty array.
            return _viewsetDataService.GetTemplateConfiguration().Templates.Select(viewsetTemplateDto => viewsetTemplateDto.ToAppServiceDto(_mediaBaseDescriptorManager, _mediaDescriptorNameResolver, culture)).ToArray();
        }

        [HttpGet]
        [Route("{viewsetId}")]
        [ActionName("GetViewsetInstanceInfo")]
        public ViewsetInstanceInfo GetViewsetInstance(Guid viewsetId, string resourceCulture = null) {
            var culture = this.GetCurrentCulture(resourceCulture);
            // A viewset id is the Guid of its scan media model, the same value
            // CreateViewsetInstance returns.
            var scan = _mediaManager.GetMediaModel<IScanModel>(viewsetId);
            return _viewsetRepository.LoadMetadata(scan).ToAppServiceDto(_mediaBaseDescriptorManager, _mediaDescriptorNameResolver, culture);
        }

        [HttpDelete]
        [Route("{viewsetId}")]
        [ActionName("DeleteViewsetInstance")]
        public void DeleteViewsetInstance(Guid viewsetId) {
            // Loads the scan the same way as the GET, then hands it to the mutation service for
            // deletion.
            var scan = _mediaManager.GetMediaModel<IScanModel>(viewsetId);
            _viewsetMutationService.DeleteViewsetInstance(scan);
        }

        [HttpPut]
        [Route("")]
        [ActionName("CreateViewsetInstance")]
        public Guid CreateViewsetInstance(ViewsetInstanceCreationInfo viewsetInstanceCreationInfo) {
            // Patient, descriptor and order are all looked up before any check runs, so a lookup
            // failure surfaces before the assertions.
            var targetPatient = _patientManager.TryGetPatient(viewsetInstanceCreationInfo.PatientId, false);
            var descriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(viewsetInstanceCreationInfo.DescriptorLogicalName);
            var orderModel = _orderManager.GetOrderModel(viewsetInstanceCreationInfo.OrderId);

            // The request is converted first because the static precondition check needs its view
            // boxes.
            var viewsetMetadataDto = viewsetInstanceCreationInfo.ToFenterixType();

            // The checks run in this order: descriptor kind, static view-box preconditions, order
            // state, scan mode, then order reuse. The scan-mode guard may save the order, and it
            // must run before AssertOrderNotUsed queries the media manager.
            AssertDescriptorIsViewset(descriptorModel);
            _viewsetMutationService.AssertStaticViewsetUpdatePreconditions(viewsetMetadataDto.ViewBoxes, targetPatient.Guid);
            AssertOrderStateInProgress(orderModel);
            GuardOrderTypeDoTemplate(orderModel);
            AssertOrderNotUsed(orderModel);

            // The scan is built only after every check has passed.
            var viewsetScan = CreateViewsetScanModel(descriptorModel, orderModel, targetPatient);

            // The order is stamped with the viewset descriptor and saved before the metadata is
            // written. The guard may already have saved the scan-mode change, even if a later
            // check failed.
            orderModel.OrderMediaType = descriptorModel;
            _orderManager.SaveOrder(orderModel);

            // False means anatomic regions of swapped images are not adapted on creation.
            _viewsetMutationService.UpdateViewset(viewsetScan, viewsetMetadataDto, false);

            // Force Preview Image creation
            StaThreadHelper.StaInvoke(() => {
                var updatedNodes = viewsetScan.RootNode.SaveTree();
                foreach (var updatedNode in updatedNodes)
                    updatedNode.CreateOrRefreshPreviewImage();

                return updatedNodes;
            });

            // This Guid is the id later passed to the get, update and delete routes.
            return viewsetScan.Guid;
        }

        /// <summary>
        /// Non-viewset descriptors are rejected with 400 Bad Request.
        /// </summary>
        void AssertDescriptorIsViewset(IMediaBaseDescriptorModel descriptor) {
            if (!descriptor.IsViewsetScanDescriptor())
                throw this.HttpException(HttpStatusCode.BadRequest, "The given descriptor has to be a viewset descriptor.");
        }

        /// <summary>
        /// The lookup uses the order's internal key. Any media already attached to the order gives
        /// 403 Forbidden.
        /// </summary>
        void AssertOrderNotUsed(IOrderModel orderModel) {
            if (_mediaManager.TryGetMediaByOrderId(((IAccessOrderModelKey)orderModel).Key) != null)
                throw this.ForbiddenException($"The order with id {orderModel.Guid} is already in use.");
        }

        /// <summary>
        /// Every state other than InProgress is rejected with 400.
        /// </summary>
        void AssertOrderStateInProgress(IOrderModel orderModel) {
            if (orderModel.State != VelnoLin.Tools.Order.OrderState.InProgress)
                throw this.HttpException(HttpStatusCode.BadRequest, "The viewset order must be \'inProgress\'.");
        }

        /// <summary>
        /// An order already in dotemplate mode is left alone and not saved. Any other mode is
        /// switched to dotemplate and saved at once.
        /// </summary>
        void GuardOrderTypeDoTemplate(IOrderModel orderModel) {
            if (orderModel.ScanMode == VelnoLin.Tools.Order.ScanMode.dotemplate) {
                return;
            }

            orderModel.ScanMode = VelnoLin.Tools.Order.ScanMode.dotemplate;
            // We normally call '_orderManager.SaveOrder(orderModel);' only one time at the end of the method '{CreateViewsetInstance', but as the IMediaManager.TryGetMediaByOrderId contract is buggy (No own performatInactive filter), we have to save it here. Otherwise the detection if the order is used fails.
            _orderManager.SaveOrder(orderModel);
        }

        [HttpPut]
        [Route("{viewsetGuid}")]
        [ActionName("UpdateViewsetInstance")]
        public void UpdateViewsetInstance(Guid viewsetGuid, ViewsetInstanceUpdateInfo viewsetInstanceUpdateInfo) {
            // The current metadata is loaded so the update info can be applied on top of it.
            var scan = _mediaManager.GetMediaModel<IScanModel>(viewsetGuid);
            var currentViewsetMetadataDto = _viewsetRepository.LoadMetadata(scan);
            var updatedViewsetMetadataDto = viewsetInstanceUpdateInfo.ToFenterixType(currentViewsetMetadataDto);

            // View boxes are checked against the patient of the scan's root node, not a patient
            // from the request.
            _viewsetMutationService.AssertStaticViewsetUpdatePreconditions(updatedViewsetMetadataDto.ViewBoxes, scan.RootNode.Patient.Guid);
            // The caller's flag decides whether anatomic regions of swapped images are adapted.
            _viewsetMutationService.UpdateViewset(scan, updatedViewsetMetadataDto, viewsetInstanceUpdateInfo.AdaptAnatomicRegionsOfSwappedImages);
        }

        [HttpGet]
        [Route("sensorGuideImage")]
        [ActionName("getSensorGuideImageUrl")]
        public string GetSensorGuideImageUrl(IntraoralSensorOrientation orientation, string anatomicRegions) {
            // The holder system comes from the same template configuration that
            // GetViewsetTemplates reads.
            var sensorHolderSystem = _viewsetDataService.GetTemplateConfiguration().SensorHolderSystem;

            // The regions string is deserialized into classic regions, then converted to anatomic
            // regions.
            var classicRegions = ClassicRegionCollection.SafeDeserialize(anatomicRegions).ToAnatomicRegions(true).ToList();

            // Maps the API enum onto the exposure enum by the orientation's angle (Landscape 0°,
            // Portrait 90°, LandscapeRotated 180°, PortraitRotated 270°), as V3 maps its angles; an
            // unmatched value falls back to the default.
            var sensorOrientation =
                orientation == IntraoralSensorOrientation.Unknown   ? SensorOrientation.Undefined :
                orientation == IntraoralSensorOrientation.Rotated   ? SensorOrientation.VerticalTop :
                !Enum.IsDefined(typeof(IntraoralSensorOrientation), orientation) ? default(SensorOrientation) :
                                                                      ((int?)orientation.ToFenterix()).TransformSensorOrientation();

            // A null file name means no guidance image matches this orientation, holder system and
            // region set, and the caller gets 404 with both inputs in the message.
            var fileName = Evvovik.Exposure.Common.Viewsets.SensorGuidanceExtensions.TryGetSensorGuidanceFileName(sensorOrientation, sensorHolderSystem, classicRegions);
            if (fileName == null)
                throw this.NotFoundException($"Orientation: {orientation}, Regions: {anatomicRegions}");

            // The file name becomes the last route segment handled by GetSensorGuideImage, under
            // the secured base address for this request.
            return $"{_addressResolver.GetSecuredBaseAddress(Request)}/V5/viewset/sensorGuideImage/{fileName}";
        }

        [HttpGet]
        [Route("sensorGuideImage/{fileName}")]
        [ActionName("getSensorGuideImage")]
        public HttpResponseMessage GetSensorGuideImage(string fileName) {
            // The image is looked up by name and streamed as PNG. No download name is given, so no
            // attachment header is added.
            var response = BaseExtensions.CreateResponse(
                Evvovik.Exposure.Common.Viewsets.SensorGuidanceExtensions.TryGetImage(fileName).ToPngStream(),
                "image/png");
            // Clients and shared caches may keep the image for one day.
            response.Headers.CacheControl = new CacheControlHeaderValue {
                Public = true,
                MaxAge = TimeSpan.FromDays(1)
            };
            return response;
        }

        /// <summary>
        /// Creates a scan for the descriptor's logical name, marked deleted with a deletion date of
        /// the local current time. The order and patient are set on its root node.
        /// </summary>
        IScanModel CreateViewsetScanModel(IMediaBaseDescriptorModel descriptorModel, IOrderModel order, IPatientModel currentPatient) {
            var scan = _mediaFactory.CreateMediaModel<IScanModel>(descriptorModel.LogicalName);
            ((IMediaBaseModelInternal)scan).MediaBase.IsDeleted = true;
            ((IMediaBaseModelInternal)scan).MediaBase.DeletionDate = DateTime.Now;
            ((INewMediaBaseModel)scan.RootNode).SetOrder(order);
            scan.RootNode.SetPatient(currentPatient);

            return scan;
        }
    }
}
