/*
 * Finds the viewset scan models tied to a list of media. For each medium it takes the order in its
 * root node's tree and treats that order's Parent as the viewset order. It then searches the
 * patient's media summaries for a scan whose tree order is that viewset order, and collects the
 * results in first-seen order without duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.OrderManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Viewsets
{
    public class ViewsetScanModelFinder
    {
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaManager _mediaManager;
        private readonly IOrderManager _orderManager;

        public ViewsetScanModelFinder(
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaManager mediaManager,
            IOrderManager orderManager)
        {
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaManager = mediaManager;
            _orderManager = orderManager;
        }

        //------------------------------------Public Methods-----------------------------

        public IList<IScanModel> FindViewsetScanModels(IList<IMediaBaseModel> mediaList)
        {
            // To avoid returning duplicate scan models.
            IList<IScanModel> viewsetScanModels = new List<IScanModel>();

            // Roots are read once into a list; media sharing a root are looked up again, and the
            // Contains check below drops the repeated result.
            foreach(var root in mediaList.Select(it => it.RootNode).ToList())
            {
                // Null when the tree has no order or the order has no parent; such media are
                // skipped.
                var orderParentId =
                    root.TryGetOrderFromTree()?.Parent;

                if (orderParentId.HasValue)
                {
                    var orderGuid = orderParentId.Value;
                    var viewsetOrderModel =
                        _orderManager.GetOrderModel(orderGuid);

                    var viewsetScanModel =
                        TryGetViewsetScanModel(viewsetOrderModel);

                    if (viewsetScanModel != null && !viewsetScanModels.Contains(viewsetScanModel))
                    {
                        viewsetScanModels.Add(viewsetScanModel);
                    }
                }
            }

            return viewsetScanModels;
        }

        /// <summary>
        /// Returns the first matching summary's model, or null when none matches. A match is a
        /// viewset logical name equal to the order's media type, whose loaded model is a scan
        /// belonging to this very order.
        /// </summary>
        private IScanModel TryGetViewsetScanModel(IOrderModel viewsetOrderModel)
        {
            var patientMediaSummarySet =
                _mediaSummaryGateway.GetSummarySetByPatientGuid(
                    viewsetOrderModel.Patient.Guid);

            foreach (var summary in patientMediaSummarySet.Summaries)
            {
                if (summary.MediaDescriptor.LogicalName.IsViewset() &&
                    summary.MediaDescriptor.LogicalName == viewsetOrderModel.OrderMediaType.LogicalName)
                {
                    var mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(summary.Guid);

                    // The loaded model's tree order must have the viewset order's Guid; a null
                    // model, or a tree without an order, fails the first test.
                    if (mediaModel?.TryGetOrderFromTree() != null &&
                        mediaModel.TryGetOrderFromTree().Guid == viewsetOrderModel.Guid && mediaModel is IScanModel)
                    {
                        return mediaModel as IScanModel;
                    }
                }
            }

            return null;
        }
    }
}
