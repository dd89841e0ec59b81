using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Exposure.Client.OrderSource
{
    /// <summary>
    ///     The base class for order sources.
    /// </summary>
    abstract class OrderSourceBase : NotifyPropertyChangedBase, IAcceptedOrderSource, IInProgressOrderSource, ICompletedOrderSource
    {
        /// <summary>
        /// Shared by all derived sources for every persistence and state change.
        /// </summary>
        protected readonly IOrderManager _orderManager;

        
        protected OrderSourceBase(IOrderManager orderManager)
        {
            _orderManager = orderManager;
        }


        /// <summary>
        /// This is null until a derived source creates or receives an order; the exposure
        /// transitions below assume it is set.
        /// </summary>
        public IOrderModel OrderModel { get; protected set; }


        /// <summary>
        ///     Gets a value whether this source type is compatible to FMX.
        /// </summary>
        public abstract bool IsCompatibleToFmx { get; }


        /// <summary>
        ///     Starts the associated order by updating its state.
        /// </summary>
        /// <returns>The updated object</returns>
        public IInProgressOrderSource StartExposure()
        {
            // Exposure states go Selected, then InProgress, then either Completed or back to
            // Selected on abort. Each method returns this typed by the next allowed interface, so
            // callers are steered through that order.
            _orderManager.SetOrderState(OrderModel, OrderState.InProgress);
            return this;
        }

        /// <summary>
        ///     Stops the associated order by updating its state.
        /// </summary>
        /// <returns>The updated object</returns>
        public IAcceptedOrderSource AbortExposure()
        {
            // An abort returns the order to Selected, so the same order can be exposed again
            // without accepting it anew.
            _orderManager.SetOrderState(OrderModel, OrderState.Accepted);
            return this;
        }

        /// <summary>
        ///     Completes the associated order by updating its state.
        /// </summary>
        /// <returns>The updated object</returns>
        public ICompletedOrderSource FinishExposure()
        {
            _orderManager.SetOrderState(OrderModel, OrderState.Completed);
            return this;
        }


        /// <summary>
        ///     Releases the associated order by updating its state.
        /// </summary>
        /// <returns>The updated object</returns>
        public abstract IScheduledOrderSource ReleaseOrder();
    }
}
