/*
 * Wraps one order model for the home screen and computes every displayed value on each read from
 * that model and the injected services: the media type's short name, whether any existing device
 * reports it can take the order, and the time since creation. The age text raises a change only
 * when a caller invokes RefreshDeltaTime. A device registration event triggers a re-read of device
 * availability on the UI thread. Accepting passes the model to the order processor, and deleting
 * goes through the order manager followed by a state check.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using HomeScreenResources = Evvovik.HomeScreen.Resources.Properties.Resources;

namespace Evvovik.Presentation.HomeScreen
{
    /// <inheritdoc cref="IOrderViewModel" />
    public class OrderViewModel : NotifyPropertyChangedBase, IOrderViewModel
    {
        #region Fields

        /// <summary>
        /// Queried on every read of CanBeProcessedByADevice; with no existing device models, Any
        /// yields false.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        private readonly IOrderManager _orderManager;
        /// <summary>
        /// Supplies the short media type name for MediaTypeName.
        /// </summary>
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IConfirmMessageController _confirmMessage;
        /// <summary>
        /// Receives the model in AcceptOrder together with the flag true.
        /// </summary>
        private readonly IOrderProcessor _orderProcessor;

        #endregion
        
        #region Constructors

        /// <inheritdoc />
        public OrderViewModel(IOrderModel orderModel,
            IDeviceManager deviceManager,
            IOrderManager orderManager,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IFenterixEventAggregator eventAggregator,
            IConfirmMessageController confirmMessage,
            IOrderProcessor orderProcessor)
        {
            // The order model is fixed at construction, and every derived property reads from it
            // live.
            OrderModel = orderModel;
            _deviceManager = deviceManager;
            _orderManager = orderManager;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _confirmMessage = confirmMessage;
            _orderProcessor = orderProcessor;
            
            // The can-execute delegate always returns true, so the command stays enabled; whether
            // deletion applies is checked inside DeleteOrder.
            DeleteOrderCommand = new FenterixUICommand(_ => DeleteOrder(), _ => true);

            // Device availability is not cached, so a newly registered device only needs a change
            // notification to re-evaluate every order.
            eventAggregator.GetEvent<DeviceRegisteredEvent>().Subscribe(_ => RaisePropertyChanged(() => CanBeProcessedByADevice), FenterixThreadOption.UIThread);
        }
        #endregion

        #region [Implementation of IOrderViewModel]

        /// <inheritdoc />
        public IOrderModel OrderModel { get; private set; }

        /// <inheritdoc />
        public IFenterixUICommand DeleteOrderCommand { get; private set; }

        /// <inheritdoc />
        public string MediaTypeName => _mediaDescriptorNameResolver.ShortName(OrderModel.OrderMediaType);

        /// <inheritdoc />
        public bool CanBeProcessedByADevice => _deviceManager.ExistingDeviceModels.Any(it => it.CheckAvailability(OrderModel));

        /// <inheritdoc />
        public long DeltaTimeTicks => DateTime.Now.Subtract(OrderModel.CreationTimeStamp).Ticks;

        /// <inheritdoc />
        public string DeltaTime => DateTime.Now.Subtract(OrderModel.CreationTimeStamp).TimeString();

        /// <inheritdoc />
        public void RefreshDeltaTime() => RaisePropertyChanged(() => DeltaTime);

        /// <inheritdoc />
        public void AcceptOrder() => _orderProcessor.ProcessOrderSafe(OrderModel, true);

        #endregion
        #region Methods

        /// <summary>
        /// Runs from DeleteOrderCommand; the command parameter is ignored.
        /// </summary>
        private void DeleteOrder()
        {
            // A failed deletion leaves the order listed and only shows an error message to the
            // user. The order manager reports no result: an order in progress is not deleted.
            _orderManager.TryDeleteOrder(OrderModel);
            // The state is read after the deletion attempt, so the message reflects whatever state
            // the order holds once the manager returns.
            if (OrderModel.State == VelnoLin.Tools.Order.OrderState.InProgress)
            {
                // The message text comes from the home screen resource strings.
                _confirmMessage.Show(new ConfirmMessage(HomeScreenResources.OrderStateError));
            }
        }
        #endregion
    }
}
