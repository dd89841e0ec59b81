/*
 * Runs one acquisition through a device that supplies its own view. Start has the device build a
 * context for the current order and patient, shows that context's view, subscribes to completion
 * and order-state events, and starts the scan. On completion, the reported media are loaded and
 * kept only if their order tree leads back to the current order, and those pairs go to the finish
 * callback. Deleting the current order, or GoBack from the context, invokes the cancel delegate
 * instead. Both outcomes drop the subscriptions, and Stop disposes the context and drops them too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Business.DeviceManagement;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Order;
using WELVEZA.Presentation;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;

namespace WELVEZA.Business
{
    internal class Api4AcquisitionController : IAcquisitionController
    {
        [NotNull] private readonly IMediaManager _mediaManager;
        [NotNull] private readonly IOrderManager _orderManager;
        [NotNull] private readonly IDeviceModel _device;
        [NotNull] private IOrderModel _orderModel;
        [NotNull] private readonly IPatientModel _patientModel;
        [NotNull] private readonly IViewConductor _viewConductor;
        [NotNull] private readonly IFenterixEventAggregator _eventAggregator;
        [NotNull] private readonly ILogger _logger;
        /// <summary>
        /// Receives the matched media as (model, requested Guid) pairs, with null as the second
        /// argument.
        /// </summary>
        [NotNull] private readonly FinishCallback _onFinished;
        [NotNull] private readonly Action _cancelRequest;
        [NotNull] private readonly HtmlDeviceViewDisplay _viewWrapper;

        /// <summary>
        /// Holds only the order-state subscription. Like the patient-related manager below, it is
        /// created on first subscribe and disposed and nulled on unsubscribe, so each Start gets a
        /// fresh manager.
        /// </summary>
        private WeakEventSubscriptionManager _globalEventSubscriptions;
        private WeakEventSubscriptionManager _patientRelatedEventSubscriptions;

        private AcquisitionContext _currentAcquisitionContext;

        public Api4AcquisitionController(
            [NotNull] IMediaManager mediaManager,
            [NotNull] IOrderManager orderManager,
            [NotNull] IDeviceModel device,
            [NotNull] IOrderModel orderModel,
            [NotNull] IPatientModel patientModel,
            [NotNull] IViewConductor viewConductor,
            [NotNull] IFenterixEventAggregator eventAggregator,
            [NotNull] ILoggerService loggerService,
            [NotNull] FinishCallback onFinished,
            [NotNull] Action cancelRequest)
        {
            _mediaManager = mediaManager ?? throw new ArgumentNullException(nameof(mediaManager));
            _orderManager = orderManager ?? throw new ArgumentNullException(nameof(orderManager));
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _orderModel = orderModel ?? throw new ArgumentNullException(nameof(orderModel));
            _patientModel = patientModel ?? throw new ArgumentNullException(nameof(patientModel));
            _viewConductor = viewConductor ?? throw new ArgumentNullException(nameof(viewConductor));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            // The logger service is not stored, only used to derive _logger, so it gets its own
            // check before that call.
            if (loggerService == null)
            {
                throw new ArgumentNullException(nameof(loggerService));
            }

            _logger = loggerService.GetLogger(GetType());
            _onFinished = onFinished ?? throw new ArgumentNullException(nameof(onFinished));
            _cancelRequest = cancelRequest ?? throw new ArgumentNullException(nameof(cancelRequest));
            // A single wrapper lives as long as the controller. Start puts the device view into
            // it, and completion swaps that view for an empty control.
            _viewWrapper = new HtmlDeviceViewDisplay(_device.Name, true);
        }

        public void Start()
        {
            _logger.Info("Start called");
            // The cast throws InvalidCastException if the device does not implement
            // IDeviceModelWithView.
            _currentAcquisitionContext = ((IDeviceModelWithView)_device).CreateContext(_orderModel, _patientModel);
            // GoBack from the device view cancels through the same delegate that an order deletion
            // uses.
            _currentAcquisitionContext.GoBack += _cancelRequest;

            _viewWrapper.SetView(_currentAcquisitionContext.View);
            _viewConductor.ShowViewFor(_viewWrapper);

            SubscribeAcquisitionCompletedEvent();
            // Only AcquireStarted is moved on to AcquireRunning. An order already in any other
            // state keeps it.
            if (_orderModel.State == OrderState.AcquireStarted)
            {
                _orderManager.SetOrderState(_orderModel, OrderState.AcquireRunning);
            }

            SubscribeOrderStateChangedEvent();

            // The scan starts last, so both subscriptions already exist when a completion can be
            // raised.
            _currentAcquisitionContext.DoScan();
            _logger.Debug("Start finished");
        }

        public bool CanStop(bool isOrderCancellation)
        {
            // Stopping is never refused, whether or not the order itself is being cancelled.
            return true;
        }

        public void Stop()
        {
            _logger.Info("Stop called");
            // The null-conditional call lets Stop run before Start, when no context exists yet.
            var context = _currentAcquisitionContext;
            context?.Dispose();

            _logger.Debug("Unsubscribe all events from event aggregator");
            // Both unsubscribe helpers return early once their manager is null, so running them
            // after a completion or deletion already did is harmless.
            UnsubscribeAcquisitionCompletedEvent();
            UnsubscribeOrderStateChangedEvent();

            _logger.Debug("Stop finished");
        }

        private void OnAcquisitionCompleted(MediaAcquisitionInfo mediaImportInfo)
        {
            _logger.Info("OnAcquisitionCompleted called");

            // The subscriptions stay in place, so a later completion for this station can still
            // finish the acquisition.
            if (mediaImportInfo.OrderWasSentFromOtherStation)
            {
                //
                // We did not start that order and we cannot handle it.
                //
                _logger.Info("OnAcquisitionCompleted called, but Order was sent from other station!");
                return;
            }

            //
            // Clear the current view, because we need to be able
            // to show the acquisition overview.
            //
            _viewWrapper.Dispatcher.Invoke(() => _viewWrapper.SetView(new Control()));

            var importedMedia = LoadMediaBaseModels(mediaImportInfo.MediaInfos);

            // The view is already cleared at this point, but the subscriptions remain, so a later
            // event with matching media can still finish.
            if (importedMedia.IsNullOrEmpty())
            {
                _logger.Warn("OnAcquisitionCompleted called with incorrect media order IDs!");
                return;
            }

            // The subscriptions are dropped before the callback, so a second completion event
            // cannot call _onFinished again.
            UnsubscribeAcquisitionCompletedEvent();
            UnsubscribeOrderStateChangedEvent();
            _onFinished(importedMedia, null);
        }

        private void OnOrderStateChanged(OrderStateChangedEventData orderEventData)
        {
            _logger.Info("OnOrderStateChanged called");

            // Changes to other orders are ignored, and for this order only a move to Deleted leads
            // to cancellation.
            if (!_orderModel.Guid.Equals(orderEventData.OrderGuid))
            {
                return;
            }

            if (orderEventData.NewState != OrderState.Deleted)
            {
                return;
            }

            UnsubscribeAcquisitionCompletedEvent();
            UnsubscribeOrderStateChangedEvent();
            _cancelRequest();
        }

        private void SubscribeAcquisitionCompletedEvent()
        {
            if (_patientRelatedEventSubscriptions == null)
            {
                _patientRelatedEventSubscriptions = new WeakEventSubscriptionManager(this, _eventAggregator);
            }

            // The guard stops a second Start from adding the same handler twice.
            if (_patientRelatedEventSubscriptions.HasSubscription<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnAcquisitionCompleted))
            {
                return;
            }

            _logger.Debug("Subscribe AcquisitionCompletedEvent");
            // The subscription is scoped to the patient's Guid, unlike the order-state
            // subscription, which takes no such argument.
            _patientRelatedEventSubscriptions.Subscribe<AcquisitionCompletedEvent, MediaAcquisitionInfo>(
                OnAcquisitionCompleted, _patientModel.Guid);
        }

        private void SubscribeOrderStateChangedEvent()
        {
            if (_globalEventSubscriptions == null)
            {
                _globalEventSubscriptions = new WeakEventSubscriptionManager(this, _eventAggregator);
            }

            if (_globalEventSubscriptions.HasSubscription<OrderStateChangedEvent, OrderStateChangedEventData>(OnOrderStateChanged))
            {
                return;
            }

            _logger.Debug("Subscribe OrderStateChangedEvent");
            _globalEventSubscriptions.Subscribe<OrderStateChangedEvent, OrderStateChangedEventData>(OnOrderStateChanged);
        }

        private void UnsubscribeAcquisitionCompletedEvent()
        {
            if (_patientRelatedEventSubscriptions == null)
            {
                return;
            }

            if (_patientRelatedEventSubscriptions.HasSubscription<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnAcquisitionCompleted))
            {
                _logger.Debug("Unsubscribe AcquisitionCompletedEvent");
                _patientRelatedEventSubscriptions.Unsubscribe<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnAcquisitionCompleted);
            }

            // The manager is disposed even when no subscription was found, and nulling it makes
            // the next subscribe create a new one.
            _patientRelatedEventSubscriptions.Dispose();
            _patientRelatedEventSubscriptions = null;
        }

        private void UnsubscribeOrderStateChangedEvent()
        {
            if (_globalEventSubscriptions == null)
            {
                return;
            }

            if (_globalEventSubscriptions.HasSubscription<OrderStateChangedEvent, OrderStateChangedEventData>(OnOrderStateChanged))
            {
                _logger.Debug("Unsubscribe OrderStateChangedEvent");
                _globalEventSubscriptions.Unsubscribe<OrderStateChangedEvent, OrderStateChangedEventData>(OnOrderStateChanged);
            }

            _globalEventSubscriptions.Dispose();
            _globalEventSubscriptions = null;
        }

        private IList<Tuple<IMediaBaseModel, Guid>> LoadMediaBaseModels(IEnumerable<Guid> mediaGuids)
        {
            var importedMedia = new List<Tuple<IMediaBaseModel, Guid>>();

            // Each Guid is resolved and loaded in turn, and only media whose tree yields the
            // current order are kept. For example, with Guids A, B and C where B's order differs,
            // the result holds (A-model, A) and (C-model, C). An empty sequence gives an empty
            // list.
            foreach (var mediaGuid in mediaGuids)
            {
                var mediaBaseModel = _mediaManager.GetMediaModel<IMediaBaseModel>(mediaGuid);
                // The model is loaded before its order tree is read.
                mediaBaseModel.Load();
                var importedMediaOrder = mediaBaseModel.TryGetOrderFromTree();
                if (importedMediaOrder != null && importedMediaOrder.Guid.Equals(_orderModel.Guid))
                {
                    importedMedia.Add(new Tuple<IMediaBaseModel, Guid>(mediaBaseModel, mediaGuid));
                }
            }

            return importedMedia;
        }
    }
}
