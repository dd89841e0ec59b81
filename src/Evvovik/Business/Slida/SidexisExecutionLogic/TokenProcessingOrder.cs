using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Order;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Business.Slida.SidexisExecutionLogic
{
    /// <summary>
    /// The X-ray orders of the SLIDA X tokens, over the order manager: an order carries the practice software's order
    /// number as its external id, the token's image type (classic take type) as its medium, its reason and station.
    /// </summary>
    public class TokenProcessingOrder : ITokenProcessingOrder
    {
        private readonly IOrderManager _orderManager;
        private readonly IPatientManager _patientManager;
        private readonly IMediaBaseDescriptorManager _descriptorManager;
        private readonly IMediaBaseDescriptorDataService _descriptorDataService;
        private readonly IWorkflowManager _workflowManager;

        public TokenProcessingOrder(IOrderManager orderManager, IPatientManager patientManager, IMediaBaseDescriptorManager descriptorManager,
            IMediaBaseDescriptorDataService descriptorDataService, IWorkflowManager workflowManager)
        {
            _orderManager = orderManager;
            _patientManager = patientManager;
            _descriptorManager = descriptorManager;
            _descriptorDataService = descriptorDataService;
            _workflowManager = workflowManager;
        }

        /// <summary>
        /// An order of that number that was already taken on is shown on the home screen.
        /// </summary>
        public bool ShowOrderInHomeScreenIfAlreadyProcessed(long externalOrderNumber)
        {
            var order = TryGetOrder(externalOrderNumber);
            if (order == null || order.State == OrderState.Scheduled || !_workflowManager.CanPerformWorkflowStep<HomeWorkflowStep, HomePayload>(new HomePayload(order.Guid)))
            {
                return false;
            }

            _workflowManager.PerformWorkflowStep<HomeWorkflowStep, HomePayload>(new HomePayload(order.Guid));
            return true;
        }

        public Guid FindOrCreateOrderByXtoken(Guid patientGuid, IXToken token)
        {
            var externalOrderId = long.Parse(token.OrderNumber);
            var existing = TryGetOrder(externalOrderId);
            if (existing != null)
            {
                return existing.Guid;
            }

            var patient = _patientManager.TryGetPatient(patientGuid, false);
            var descriptor = _descriptorDataService.SearchMediaBaseDescriptorDtos(ByClassicTakeType(token.ImageType), 0, 0).FirstOrDefault();
            if (patient == null || descriptor == null)
            {
                throw new FenterixInvalidDataException($"Order {token.OrderNumber}: no patient {patientGuid} or no medium of the image type '{token.ImageType}'.");
            }

            var order = _orderManager.CreateOrderModel(patient, _descriptorManager.GetByLogicalName(descriptor.LogicalName));
            order.ExternalOrderId = externalOrderId;
            order.Reason = token.Reason;
            order.RequestingStation = token.StationName;
            order.State = OrderState.Scheduled;
            _orderManager.SaveOrder(order);
            return order.Guid;
        }

        /// <summary>
        /// An order that the station accepts by itself (a single order of the registered patient) is accepted; the
        /// others wait on the home screen.
        /// </summary>
        public void ProcessXRayOrder(Guid orderGuid, IXToken token)
        {
            var order = _orderManager.GetOrderModel(orderGuid);
            if (token.IsAutoAccept && order.State == OrderState.Scheduled)
            {
                _orderManager.SetOrderState(order, OrderState.Accepted);
            }
        }

        public IList<long> GetAlreadyExistingExternalOrders()
        {
            return _orderManager.GetOpenOrders(true).Select(order => order.ExternalOrderId).Where(id => id != 0).ToList();
        }

        private IOrderModel TryGetOrder(long externalOrderId)
        {
            return externalOrderId == 0 ? null : _orderManager.GetOpenOrders(true).FirstOrDefault(order => order.ExternalOrderId == externalOrderId);
        }

        private static QueryList ByClassicTakeType(string classicTakeType)
        {
            var query = new AndQueryList();
            query.AddQueryEntry("ClassicTakeType", classicTakeType);
            return query;
        }
    }
}
