/*
 * Handles viewsets under v3/viewset: it lists templates and reads, creates, updates and deletes
 * viewset instances. An instance is a scan media model looked up by Guid through the media
 * manager. Its details come from the viewset repository's metadata, and changes go through the
 * mutation service. Creating an instance ties a patient, a viewset descriptor and an in-progress
 * order to a new scan, then saves the scan tree last. Sensor guide images take two calls: one
 * resolves a URL pointing back at this controller, and the other serves the PNG behind it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Order;
using Evvovik.Api.AppServices.V3.Types.Helper;
using Evvovik.Api.AppServices.V3.Types.Media;
using Evvovik.Api.AppServicesTools;
using Evvovik.Api.AppServicesTools.Framework;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts;
using AnatomicRegion = VelnoLin.Business.Model.AnatomicRegion.AnatomicRegion;
namespace Evvovik.Api.AppServices.V3.Viewset
{
    [RoutePrefix("v3/viewset")]
    public class V3ViewsetController : ApiController
    {
        private readonly IPatientManager _patientManager;
        private readonly IMediaManager _mediaManager;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IMediaFactory _mediaFactory;
        private readonly IOrderManager _orderManager;
        private readonly IViewsetDataService _viewsetDataService;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IViewsetMutationService _viewsetMutationService;
        private readonly IFenterixCategorizedConfiguration _fenterixCategorizedConfiguration;
        private readonly IWebApiAddressResolver _addressResolver;
        private readonly IViewsetRenderer _viewsetRenderer;
        public V3ViewsetController(
            IPatientManager patientManager,
            IMediaManager mediaManager,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager,
            IMediaFactory mediaFactory,
            IOrderManager orderManager,
            IViewsetDataService viewsetDataService,
            IViewsetRepository viewsetRepository,
            IViewsetMutationService viewsetMutationService,
            IFenterixCategorizedConfiguration fenterixCategorizedConfiguration,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IWebApiAddressResolver addressResolver,
            IViewsetRenderer viewsetRenderer)
        {
            _patientManager = patientManager;
            _mediaManager = mediaManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _mediaFactory = mediaFactory;
            _orderManager = orderManager;
            _viewsetDataService = viewsetDataService;
            _viewsetRepository = viewsetRepository;
            _viewsetMutationService = viewsetMutationService;
            _fenterixCategorizedConfiguration = fenterixCategorizedConfiguration;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _addressResolver = addressResolver;
            _viewsetRenderer = viewsetRenderer;
        }
        [HttpGet]
        [Route("")]
        [ActionName("GetViewsetTemplateInfos")]
        [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "Properties, namespaces and methods don't share the same namespace in VB")]
        public ViewsetTemplateInfo[] GetViewsetTemplates(string resourceCulture = null)
        {
            // The optional resourceCulture value is resolved once and passed into each template
            // conversion, together with the descriptor manager and name resolver.
            var culture = this.GetCurrentCulture(resourceCulture);
            // The template configuration is fetched on every call, and one info is returned per
            // template, in configuration order.
            return _viewsetDataService.GetTemplateConfiguration()
                .Templates
                .Select(viewsetTemplateDto => viewsetTemplateDto.ToAppServiceDto(_mediaBaseDescriptorManager, _mediaDescriptorNameResolver, culture))
                .ToArray();
        }
        [HttpGet]
        [Route("{viewsetId}")]
        [ActionName("GetViewsetInstanceInfo")]
        [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "Properties, namespaces and methods don't share the same namespace in VB")]
        public ViewsetInstanceInfo GetViewsetInstance(Guid viewsetId, string resourceCulture = null)
        {
            var culture = this.GetCurrentCulture(resourceCulture);
            // The instance's details come from the repository metadata for this scan model, not
            // from the model's own properties.
            var viewsetModel = _mediaManager.GetMediaModel<IScanModel>(viewsetId);
            return _viewsetRepository.LoadMetadata(viewsetModel).ToAppServiceDto(_mediaBaseDescriptorManager, _mediaDescriptorNameResolver, culture);
        }
        [HttpDelete]
        [Route("{viewsetId}")]
        [ActionName("DeleteViewsetInstance")]
        public void DeleteViewsetInstance(Guid viewsetId)
        {
            // Nothing here checks that the Guid belongs to a viewset descriptor; the loaded scan
            // model goes straight to the mutation service.
            var viewsetModel = _mediaManager.GetMediaModel<IScanModel>(viewsetId);
            _viewsetMutationService.DeleteViewsetInstance(viewsetModel);
        }
        [HttpPut]
        [Route("")]
        [ActionName("CreateViewsetInstance")]
        public Guid CreateViewsetInstance(ViewsetInstanceCreationInfo viewsetInstanceCreationInfo)
        {
            // All lookups and the DTO conversion run before any assert, so a failing lookup
            // surfaces before any validation error.
            var currentPatient = _patientManager.TryGetPatient(viewsetInstanceCreationInfo.PatientId, false);
            var descriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(viewsetInstanceCreationInfo.DescriptorLogicalName);
            var orderModel = _orderManager.GetOrderModel(viewsetInstanceCreationInfo.OrderId);
            var viewsetDto = viewsetInstanceCreationInfo.ToFenterixType();
            // Every assert but the usage check runs before the first save, so a request rejected
            // by them leaves the order and the media store unchanged.
            AssertDescriptorIsViewset(descriptorModel);
            // The requested view boxes are checked against the patient found from the request's
            // PatientId.
            _viewsetMutationService.AssertStaticViewsetUpdatePreconditions(viewsetDto.ViewBoxes, currentPatient.Guid);
            AssertOrderStateInProgress(orderModel);
            // This may save the order on its own, before the scan exists, so an order can end up
            // switched to template mode even if a later step fails. The usage check below needs
            // that save to find the order's media.
            GuardOrderTypeDoTemplate(orderModel);
            AssertOrderNotUsed(orderModel);
            // The scan is built in memory and linked to the order and patient; it is not persisted
            // until SaveTree below.
            var viewsetScan = CreateViewsetScanModel(descriptorModel, orderModel, currentPatient);
            // The order records the viewset descriptor as its media type and is saved before the
            // view boxes are applied.
            orderModel.OrderMediaType = descriptorModel;
            _orderManager.SaveOrder(orderModel);
            // This false is the flag that UpdateViewsetInstance takes from
            // AdaptAnatomicRegionsOfSwappedImages, so creation never requests that adaptation.
            _viewsetMutationService.UpdateViewset(viewsetScan, viewsetDto, false);
            // Saving the tree happens last, inside StaThreadHelper.StaInvoke. The returned scan
            // Guid is the viewset id that the other routes accept.
            StaThreadHelper.StaInvoke(delegate
            {
                viewsetScan.RootNode.SaveTree();
            });
            return viewsetScan.Guid;
        }
        private void AssertDescriptorIsViewset(IMediaBaseDescriptorModel descriptor)
        {
            // The IsViewset check on the logical name decides; any other descriptor gives 400.
            if (!descriptor.LogicalName.IsViewset())
                throw this.HttpException(
                    HttpStatusCode.BadRequest,
                    "The given descriptor has to be a viewset descriptor.");
        }
        private void AssertOrderNotUsed(IOrderModel orderModel)
        {
            // Existing media is looked up by the order's key, reached through
            // IAccessOrderModelKey, not by its Guid. Any media found makes the order count as
            // used, which gives 403.
            if (_mediaManager.TryGetMediaByOrderId(((IAccessOrderModelKey)orderModel).Key) != null)
            {
                throw this.ForbiddenException(string.Format("The order with id {0} is already in use.", orderModel.Guid));
            }
        }
        private void AssertOrderStateInProgress(IOrderModel orderModel)
        {
            // Every state other than InProgress is rejected with 400.
            if (orderModel.State != OrderState.InProgress)
                throw this.HttpException(
                    HttpStatusCode.BadRequest,
                    "The viewset order must be 'inProgress'.");
        }
        private void GuardOrderTypeDoTemplate(IOrderModel orderModel)
        {
            // An order already in template mode is not saved here, so CreateViewsetInstance writes
            // it only once, at its later SaveOrder.
            if (orderModel.ScanMode == ScanMode.dotemplate)
                return;
            orderModel.ScanMode = ScanMode.dotemplate;
            _orderManager.SaveOrder(orderModel);
        }
        [HttpPut]
        [Route("{viewsetGuid}")]
        [ActionName("UpdateViewsetInstance")]
        public void UpdateViewsetInstance(Guid viewsetGuid, ViewsetInstanceUpdateInfo viewsetInstanceUpdateInfo)
        {
            var viewsetModel = _mediaManager.GetMediaModel<IScanModel>(viewsetGuid);
            // The metadata is loaded first because the conversion below builds the update from
            // both the request and the existing metadata.
            var viewsetMetadata = _viewsetRepository.LoadMetadata(viewsetModel);
            var viewsetDto = viewsetInstanceUpdateInfo.ToFenterixType(viewsetMetadata);
            // Preconditions are checked against the patient attached to the scan's root node,
            // since the update request carries no patient.
            _viewsetMutationService.AssertStaticViewsetUpdatePreconditions(viewsetDto.ViewBoxes,viewsetModel.RootNode.Patient.Guid);
            _viewsetMutationService.UpdateViewset(viewsetModel, viewsetDto, viewsetInstanceUpdateInfo.AdaptAnatomicRegionsOfSwappedImages);
        }
        [HttpGet]
        [Route("sensorGuideImage")]
        [ActionName("getSensorGuideImageUrl")]
        public string GetSensorGuideImageUrl(IntraoralSensorOrientation orientation, string anatomicRegions)
        {
            // The sensor holder system is read from the current template configuration, the same
            // source GetViewsetTemplates uses.
            var sensorHolderSystem = _viewsetDataService.GetTemplateConfiguration().SensorHolderSystem;
            var sensorOrientation = OrientationHelper.ConvertToDomainType(orientation);
            List<AnatomicRegion> anatomicRegionsList = null;

            // A null anatomicRegions keeps the list null, while RemoveEmptyEntries drops blank
            // items. For example, "a,,b" splits into "a" and "b" before FilterAnatomicRegions
            // runs.
            if (anatomicRegions != null)
            {
                anatomicRegionsList = anatomicRegions
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .FilterAnatomicRegions()
                    .Select(region => AnatomicRegion.CreateFromString(region, true))
                    .ToList();
            }

            var guideFile = SensorGuidanceExtensions.TryGetSensorGuidanceFileName(sensorOrientation, sensorHolderSystem, anatomicRegionsList);

            // When no guide file matches, the 404 message names the orientation and the raw
            // regions string.
            if (guideFile == null)
                throw this.NotFoundException(string.Format("Orientation: {0}, Regions: {1}", orientation, anatomicRegions));

            // The result has the form {base}/v3/viewset/sensorGuideImage/{file}, which is the
            // route of GetSensorGuideImage. The base comes from the address resolver for this
            // request.
            return string.Format("{0}/v3/viewset/sensorGuideImage/{1}", _addressResolver.GetBaseAddress(Request), guideFile);
        }

        [HttpGet]
        [Route("sensorGuideImage/{fileName}")]
        [ActionName("getSensorGuideImage")]
        public HttpResponseMessage GetSensorGuideImage(string fileName)
        {
            // The image is encoded to PNG on each request rather than served as a stored file.
            var responseMessage = SensorGuidanceExtensions
                .TryGetImage(fileName)
                .ToPngStream()
                .CreateResponse("image/png");

            // Public with MaxAge of one day lets shared caches keep the response for 86400
            // seconds.
            responseMessage.Headers.CacheControl = new CacheControlHeaderValue
            {
                Public = true,
                MaxAge = TimeSpan.FromDays(1.0),
            };

            return responseMessage;
        }
        private IScanModel CreateViewsetScanModel(IMediaBaseDescriptorModel descriptorModel, IOrderModel order, IPatientModel currentPatient)
        {
            // The scan is created from the descriptor's logical name. The order is set through the
            // INewMediaBaseModel view of the root node, and the patient is set on the root node
            // directly.
            var viewsetScan = _mediaFactory.CreateMediaModel<IScanModel>(descriptorModel.LogicalName);
            ((INewMediaBaseModel)viewsetScan.RootNode).SetOrder(order);
            viewsetScan.RootNode.SetPatient(currentPatient);
            return viewsetScan;
        }
    }
}
