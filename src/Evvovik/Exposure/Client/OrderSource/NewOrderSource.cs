using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Exposure.Client.OrderSource
{
    /// <summary>
    ///     This class represents the initial state, no order created yet.
    /// </summary>
    class NewOrderSource : OrderSourceBase, IScheduledOrderSource
    {
        /// <summary>
        /// returns null because there isn't an original orderModel that was used to create the source
        /// </summary>
        public IOrderModel OriginalOrder => null;


        /// <summary>
        ///     Gets a value whether this source type is compatible to FMX.
        /// </summary>
        public override bool IsCompatibleToFmx => true;


        /// <summary>
        ///     Creates a new instance
        /// </summary>
        public NewOrderSource(IOrderManager orderManager) : base(orderManager)
        {
        }


        /// <summary>
        ///     Releases the associated order by updating its state.
        /// </summary>
        /// <returns>The updated object</returns>
        public override IScheduledOrderSource ReleaseOrder()
        {
            // Releasing with no order is a no-op.
            if (OrderModel == null)
            {
                return this;
            }
            // This order was created by this source, so releasing it while it is still accepted
            // discards it instead of leaving an empty scheduled order behind. An order that has
            // started or finished (its state read from the stored order) holds exposure data and
            // is kept; the source only lets go of it.
            _orderManager.TryRefreshOrderInternal(OrderModel);
            if (OrderModel.State == OrderState.Accepted)
            {
                _orderManager.SetOrderState(OrderModel, OrderState.Scheduled);
                _orderManager.TryDeleteOrder(OrderModel);
            }
            OrderModel = null;
            return this;
        }


        /// <summary>
        /// No order exists before AcceptOrder, so there is nothing for a device to reject.
        /// </summary>
        public bool CanBeUsedWith(IDeviceModel deviceModel) => true;


        public IAcceptedOrderSource AcceptOrder(IPatientModel currentPatientModel, IMediaBaseDescriptorModel descriptor)
        {
            // Each accept creates a new order for the given patient and media descriptor; an order
            // from an earlier accept is not released here.
            OrderModel = _orderManager.CreateOrderModel(currentPatientModel, descriptor);
            OrderModel.RequestingStation = System.Environment.MachineName;
            _orderManager.SaveOrder(OrderModel);
            _orderManager.SetOrderState(OrderModel, OrderState.Accepted);
            return this;
        }
    }
}
