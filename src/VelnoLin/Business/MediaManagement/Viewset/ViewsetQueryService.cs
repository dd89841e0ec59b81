/*
 * Answers queries about viewsets: whether a medium belongs to one, which scan and image Guids a
 * viewset comprises, which templates exist or fit a device, and which viewset scans belong to
 * given orders or media. Membership questions go from a medium's root node to its order, then up
 * to the parent order through the order manager. From there the order's integer key leads to the
 * viewset scan model and its stored metadata, whose view boxes name the associated images.
 * Template queries ask the data service for the template configuration on every call. Parent
 * orders that are not found are logged as warnings and become empty or null results instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Business.MediaManagement.Viewset
{
    /// <summary>
    ///     Provides functionality regarding viewset handling.
    /// </summary>
    public sealed class ViewsetQueryService : IViewsetQueryService
    {
        private readonly IOrderManager _orderManager;
        private readonly IMediaManager _mediaManager;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IViewsetDataService _viewsetDataService;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly ILogger _logger;

        public ViewsetQueryService(IOrderManager orderManager, IMediaManager mediaManager, IViewsetRepository viewsetRepository,
            IViewsetDataService viewsetDataService, IMediaSummaryGateway mediaSummaryGateway, ILoggerService loggerService)
        {
            _orderManager = orderManager;
            _mediaManager = mediaManager;
            _viewsetRepository = viewsetRepository;
            _viewsetDataService = viewsetDataService;
            _mediaSummaryGateway = mediaSummaryGateway;
            // The logger stays null when no logger service is passed in, which is why each warning
            // below uses a null-conditional call.
            _logger = loggerService?.GetLogger(GetType());
        }

        /// <inheritdoc />
        public bool IsMediaPartOfViewset(Guid mediaGuid)
        {
            var media = _mediaManager.GetMediaModel<MediaBaseModel>(mediaGuid).RootNode;
            return IsMediaPartOfViewset(media);
        }

        /// <inheritdoc />
        public bool IsMediaPartOfViewset(IMediaBaseModelRoot mediaBaseModel)
        {
            // A medium counts as part of a viewset only when the Guid list is non-empty, so a
            // viewset whose metadata has no view boxes reports false even for its own scan.
            return GetAllScanModelAndImageGuidsFromViewset(mediaBaseModel).Any();
        }

        /// <inheritdoc />
        public IEnumerable<Guid> GetAllScanModelAndImageGuidsFromViewset(Guid mediaGuid)
        {
            return GetAllScanModelAndImageGuidsFromViewset(_mediaManager.GetMediaModel<MediaBaseModel>(mediaGuid));
        }

        /// <inheritdoc />
        public IEnumerable<Guid> GetAllScanModelAndImageGuidsFromViewset(IMediaBaseModel media)
        {
            // A null medium or one without a root node yields an empty sequence rather than an
            // exception.
            var mediaBaseModel = media?.RootNode;

            if (mediaBaseModel == null)
                return Enumerable.Empty<Guid>();

            var orderModel = mediaBaseModel.TryGetOrderFromTree();
            // Only media whose order has a non-empty parent order Guid can belong to a viewset;
            // the parent order is taken to be the viewset scan's order.
            if (orderModel == null || !orderModel.Parent.HasValue || orderModel.Parent == Guid.Empty)
                return Enumerable.Empty<Guid>();

            IOrderModel viewsetScanOrder;
            try
            {
                viewsetScanOrder = _orderManager.GetOrderModel(orderModel.Parent.Value);
            }
            catch (FenterixElementNotFoundException ex)
            {
                _logger?.Warn($"It was tried to retrieve the scan and media model Guids for a viewset by an associated medium with Guid '{media.Guid}'." +
                              $" The operation failed as the referencing parent order Guid '{orderModel.Parent.Value}' given identifying the order" +
                              " of the associated scan model has not been found in the database.",
                    ex);
                return Enumerable.Empty<Guid>();
            }

            // The private overload finds the scan through the integer key exposed by
            // IAccessOrderModelKey, so parent orders without that key give an empty result.
            return viewsetScanOrder is IAccessOrderModelKey
                ? GetAllScanModelAndImageGuidsFromViewset(viewsetScanOrder)
                : Enumerable.Empty<Guid>();
        }

        /// <inheritdoc />
        public IReadOnlyCollection<ViewsetTemplateDto> GetAllViewsetTemplates()
        {
            return _viewsetDataService.GetTemplateConfiguration().Templates;
        }

        /// <inheritdoc />
        public ViewsetTemplateDto TryGetViewsetTemplateWithLogicalName(string logicalName)
        {
            // Names are compared ignoring case; no match returns null, and two templates sharing a
            // name make SingleOrDefault throw.
            return GetAllViewsetTemplates()
                .SingleOrDefault(viewsetTemplateDto =>
                    string.Equals(viewsetTemplateDto.AssociatedMediaDescriptorName, logicalName,
                        StringComparison.InvariantCultureIgnoreCase));
        }

        /// <inheritdoc />
        public IReadOnlyCollection<ViewsetTemplateDto> GetViewsetTemplatesForDevice(IDeviceModel deviceModel)
        {
            // A template fits only when every view box names a medium the device supports,
            // compared ignoring case. For example, boxes for names the device reports in different
            // casing still match, while one unsupported box excludes the template, and a template
            // with no view boxes always passes.
            var supportedMedia = new HashSet<string>(deviceModel.GetSupportedMedia().Select(media => media.LogicalName), StringComparer.OrdinalIgnoreCase);
            return GetAllViewsetTemplates()
                .Where(viewsetTemplateDto => viewsetTemplateDto.ViewBoxes.All(viewBox => supportedMedia.Contains(viewBox.MediaDescriptorLogicalName)))
                .ToList();
        }

        /// <inheritdoc />
        public IScanModel? TryGetViewsetScanModel(IOrderModel order)
        {
            var patient = order.Patient;
            // Filters the patient's media summaries down to viewset scans of this order and loads
            // each one. Only scan models whose tree order matches the order are kept; none gives
            // null, and more than one makes SingleOrDefault throw.
            return _mediaSummaryGateway.GetSummarySetByPatientGuid(patient.Guid)
                .Summaries.Where(ViewsetHandlingSupporter.IsViewsetScan)
                .Where(mediaSummary => mediaSummary.OrderGuid == order.Guid)
                .Select(mediaSummary => _mediaManager.GetMediaModel<IMediaBaseModel>(mediaSummary.Guid))
                .OfType<IScanModel>()
                .SingleOrDefault(scanModel => scanModel.TryGetOrderFromTree()?.Guid == order.Guid);
        }

        /// <inheritdoc />
        public IList<IScanModel> FindViewsetScanModels(IList<IMediaBaseModel?> mediaList)
        {
            if (mediaList == null || !mediaList.Any())
                return new List<IScanModel>();

            // The null-forgiving operator assumes no null entries in the list. Root nodes are
            // de-duplicated and mapped to parent order Guids, with missing or empty parents
            // dropped. Each distinct parent is resolved once, so two images from the same viewset
            // yield a single scan.
            return mediaList.Select(linkedMedium => linkedMedium!.RootNode)
                .Distinct()
                .Select(descriptor => descriptor?.TryGetOrderFromTree()?.Parent)
                .Where(parentOrderGuid => parentOrderGuid != null && parentOrderGuid != Guid.Empty)
                .Select(parentOrderGuid => parentOrderGuid.Value)
                .Distinct()
                .Select(TryGetOrderModel)
                .Where(order => order != null)
                .Select(order => TryGetViewsetScanModel(order!))
                .Where(scanModel => scanModel != null)
                .ToList()!;
        }

        /// <summary>
        /// Turns a not-found order into a logged warning and a null result, which the caller
        /// filters out.
        /// </summary>
        private IOrderModel? TryGetOrderModel(Guid orderGuid)
        {
            try
            {
                return _orderManager.GetOrderModel(orderGuid);
            }
            catch (FenterixElementNotFoundException ex)
            {
                _logger?.Warn($"The parent order with Guid '{orderGuid}' has not been found in the database.", ex);
                return null;
            }
        }

        // ReSharper disable once AssignNullToNotNullAttribute
        private IEnumerable<Guid> GetAllScanModelAndImageGuidsFromViewset(IOrderModel viewsetScanOrder)
        {
            // The cast relies on the caller having checked for IAccessOrderModelKey, as the public
            // overload does.
            int orderKey = ((IAccessOrderModelKey)viewsetScanOrder).Key;

            var viewsetScanModel = _mediaManager.TryGetMediaByOrderId(orderKey);
            if (viewsetScanModel == null)
                return Enumerable.Empty<Guid>();

            var viewsetDto = _viewsetRepository.LoadMetadata(viewsetScanModel);
            if (viewsetDto?.ViewBoxes == null || viewsetDto.ViewBoxes.Count <= 0)
                return Enumerable.Empty<Guid>();

            // The scan's own Guid comes first, followed by each view box's image Guid with empty
            // ones skipped. For example, three boxes with one empty Guid give the scan Guid plus
            // two image Guids; repeated image Guids are kept.
            var result = new List<Guid> { viewsetScanModel.Guid };
            result.AddRange(viewsetDto.ViewBoxes.Select(viewBoxDto => viewBoxDto.AssociatedImageGuid)
                .Where(guid => guid != Guid.Empty));

            return result;
        }
    }
}
