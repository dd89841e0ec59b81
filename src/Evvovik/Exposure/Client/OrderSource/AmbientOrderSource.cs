using System;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Exposure.Client.OrderSource
{
    /// <summary>
    ///     This class represents an exposure with optional retake
    /// </summary>
    class AmbientOrderSource : OrderSourceBase, IAmbientOrderSource, IScheduledOrderSource
    {
        /// <summary>
        ///     Creates an instance of an ambient/retake order source
        /// </summary>
        /// <param name="mediaDescriptorNameResolver">The resolver used to determine media names</param>
        /// <param name="orderManager">The order manager</param>
        /// <param name="orderModel">The current work order</param>
        public AmbientOrderSource(IMediaDescriptorNameResolver mediaDescriptorNameResolver, IOrderManager orderManager, IOrderModel orderModel) : this(mediaDescriptorNameResolver, orderManager, orderModel, false)
        {
        }


        /// <summary>
        ///     Creates an instance of an ambient/retake order source
        /// </summary>
        /// <param name="mediaDescriptorNameResolver">The resolver used to determine media names</param>
        /// <param name="orderManager">The order manager</param>
        /// <param name="orderModel">The current work order</param>
        /// <param name="continueWithRetake">this flag indicates whether the current source should be reused for new orders in PreScan mode</param>
        public AmbientOrderSource(IMediaDescriptorNameResolver mediaDescriptorNameResolver, IOrderManager orderManager, IOrderModel orderModel, bool continueWithRetake) : base(orderManager)
        {
            // The order is refreshed before its media type is read, so the short name comes from
            // the order's current data rather than from the caller's copy.
            orderManager.TryRefreshOrderInternal(orderModel);
            OrderModel = orderModel;
            MediaTypeName = mediaDescriptorNameResolver.ShortName(OrderModel.OrderMediaType);
            ContinueWithRetake = continueWithRetake;
        }


        /// <summary>
        ///     Gets the short name of the media type.
        /// </summary>
        public string MediaTypeName { get; }


        /// <summary>
        ///     Gets the original order.
        /// </summary>
        public IOrderModel OriginalOrder => OrderModel;


        /// <summary>
        ///     Gets an indicator of the elapsed time.
        /// </summary>
        public string DeltaTime => DateTime.Now.Subtract(OrderModel.CreationTimeStamp).TimeString();


        /// <summary>
        ///     Gets a value whether this source type is compatible to FMX.
        /// </summary>
        public override bool IsCompatibleToFmx => true;


        /// <summary>
        /// This is only stored here; the constructor sets it and it has no effect on the state
        /// changes in this class.
        /// </summary>
        public bool ContinueWithRetake { get; set; }


        /// <summary>
        ///     Releases the associated order by updating its state.
        /// </summary>
        /// <returns>The updated object</returns>
        public override IScheduledOrderSource ReleaseOrder()
        {
            // A source whose order is already gone releases as a no-op, so calling release twice
            // is harmless.
            if (OrderModel == null)
            {
                return this;
            }
            // Clearing the requesting station hands the order back so any station can pick it up
            // again; the order is kept and returned to Scheduled, never deleted, because it
            // existed before this source. The order is refreshed first, so the cleared station is
            // saved on its current data.
            _orderManager.TryRefreshOrderInternal(OrderModel);
            OrderModel.RequestingStation = null;
            _orderManager.SaveOrder(OrderModel);
            _orderManager.SetOrderState(OrderModel, OrderState.Scheduled);
            return this;
        }


        /// <summary>
        /// This delegates to the device, which decides whether the existing order's media type can
        /// be taken on it.
        /// </summary>
        public bool CanBeUsedWith(IDeviceModel deviceModel) => deviceModel.CheckAvailability(OrderModel);


        public IAcceptedOrderSource AcceptOrder(IPatientModel currentPatientModel, IMediaBaseDescriptorModel descriptor)
        {
            // The order is claimed for this machine and saved before it is moved to Selected, so
            // the stored order names its station when the state change arrives.
            OrderModel.RequestingStation = Environment.MachineName;
            _orderManager.SaveOrder(OrderModel);
            _orderManager.SetOrderState(OrderModel, OrderState.Accepted);
            return this;
        }


        /// <summary>
        /// DeltaTime reads the clock on every get, so listeners only see it change when this is
        /// called, for example from a timer.
        /// </summary>
        public void RefreshDeltaTime()
        {
            RaisePropertyChanged(()=>DeltaTime);
        }
    }
}
