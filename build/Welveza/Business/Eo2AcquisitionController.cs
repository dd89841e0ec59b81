/*
 * Runs one image acquisition on a device whose model also supplies a view. Start builds an
 * acquisition context from the order and patient, shows its view inside a display that has a back
 * command, listens for device property changes and for acquisition-completed events keyed to the
 * patient, and then starts the scan. When a completion event arrives, the reported media are
 * loaded, and only media under the current order are passed to the finish callback. Stop disposes
 * the context, detaches the handlers and clears the device. Back runs Stop and then the cancel
 * request, but only while the device is available.
 */
#region

using System;
using System.Collections.Generic;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Sidexis.MediaManagement.Contracts.DeviceModelWithView;
using VelnoLin.Sidexis.Navigation.Contracts;
using VelnoLin.Sidexis.Ui.Common.Contracts.Attributes;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using WELVEZA.Presentation;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;

#endregion

namespace WELVEZA.Business;

internal class Eo2AcquisitionController : IAcquisitionController
    {
        private readonly IMediaManager _mediaManager;
        private readonly IOrderModel _orderModel;
        private readonly IPatientModel _patientModel;
        /// <summary>
        /// Not readonly because Stop sets it to null, so it holds the device only from construction
        /// until Stop.
        /// </summary>
        private IDeviceModel? _device;
        private readonly IViewConductor _viewConductor;
        private readonly FinishCallback _onFinished;
        private readonly Action _cancelRequest;
        private readonly CustomDeviceViewDisplay _viewWrapper;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        /// <summary>
        /// A null value means "not subscribed". The subscribe method uses this, so a repeated Start
        /// does not register a second completion handler.
        /// </summary>
        private WeakEventSubscriptionManager? _patientRelatedEventSubscriptions;
        private AcquisitionContext? _currentAcquisitionContext;

        public Eo2AcquisitionController([NotNull] IMediaManager mediaManager, [NotNull] IDeviceModel device, [NotNull] IOrderModel orderModel, [NotNull] IPatientModel patientModel, [NotNull] IViewConductor viewConductor, [NotNull] FinishCallback onFinished, [NotNull] Action cancelRequest, [NotNull] IFenterixEventAggregator eventAggregator, [NotNull] ILoggerService loggerService)
        {
            _mediaManager = mediaManager ?? throw new ArgumentNullException(nameof(mediaManager));
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _orderModel = orderModel ?? throw new ArgumentNullException(nameof(orderModel));
            _patientModel = patientModel ?? throw new ArgumentNullException(nameof(patientModel));
            _viewConductor = viewConductor ?? throw new ArgumentNullException(nameof(viewConductor));
            _onFinished = onFinished ?? throw new ArgumentNullException(nameof(onFinished));
            _cancelRequest = cancelRequest ?? throw new ArgumentNullException(nameof(cancelRequest));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _logger = (loggerService ?? throw new ArgumentNullException(nameof(loggerService))).GetLogger(this.GetType());
            // The back action and its enabled check are lambdas over this controller, so the
            // wrapper reads the device state at the moment it asks, not a copy taken at
            // construction.
            _viewWrapper = new CustomDeviceViewDisplay(device.Name, () => Back(), () => CanGoBack());
        }

        private bool CanGoBack()
        {
            // Back is allowed only in the Available state; every other device state disables the
            // back command.
            return _device.CurrentState.State == DeviceState.Available;
        }

        #region Implementation of IAcquisitionController

        public void Start()
        {
            _logger.Info("Start called");

            // The injected device must also implement IDeviceModelWithView; otherwise this cast
            // throws InvalidCastException before any view is shown.
            _currentAcquisitionContext = ((IDeviceModelWithView)_device).CreateContext(_orderModel, _patientModel);
            // Do not use Dispatcher.BeginInvoke here because each addional call of this
            // function results in another topmost view retrieved by the view resolver.
            _viewWrapper.SetView(_currentAcquisitionContext.View);
            _viewConductor.ShowViewFor(_viewWrapper);
            // Both subscriptions are in place before DoScan is called, so a completion raised by
            // the scan reaches OnAcquisitionCompleted.
            _device.PropertyChanged += DeviceModelOnPropertyChanged;
            SubscribeAcquisitionCompletedEvent();
            _currentAcquisitionContext.DoScan();
            _logger.Debug("Start finished");
        }

        public bool CanStop(bool isOrderCancellation)
        {
            // This controller is not able to show a confirmation dialog when order got cancelled
            // So, we must avoid the execution of Stop
            return !isOrderCancellation;
        }

        public void Stop()
        {
            _logger.Info("Stop called");
            // These null checks let Stop run when Start was never called, or after an earlier Stop
            // has already cleared the device.
            if (_currentAcquisitionContext != null)
            {
                _currentAcquisitionContext.Dispose();
            }

            if (_device != null)
            {
                _device.PropertyChanged -= DeviceModelOnPropertyChanged;
            }

            _logger.Debug("Unsubscribe all events from event aggregator");
            UnsubscribeAcquisitionCompletedEvent();
            _device = null;

            _logger.Debug("Stop finished");
        }

        private void Back()
        {
            _logger.Info("Back called");
            if (!CanGoBack()) return;

            // Stop runs first, so the context is disposed and the handlers are detached before the
            // owner reacts to the cancel request.
            Stop();
            _cancelRequest();
        }

        private void DeviceModelOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // CanGoBack depends on the device state, so every device property change makes the
            // wrapper re-evaluate whether back is enabled.
            _viewWrapper.InvalidateBackCommand();
        }


        private void OnAcquisitionCompleted(MediaAcquisitionInfo mediaImportInfo)
        {
            _logger.Info($"OnAcquisitionCompleted called");
            // The view is reset before the media are checked. If no matching media arrive, the
            // acquisition view is still replaced while the subscription stays active for a later
            // completion.
            ResetView();

            const string errorMessage = "OnAcquisitionCompleted called with incorrect media order IDs!";

            IList<Tuple<IMediaBaseModel, Guid>> importedMediaBaseModels = LoadMediaBaseModels(mediaImportInfo.MediaInfos);

            // An empty result covers two cases: the event listed no media, or every listed media
            // belongs to another order.
            if (importedMediaBaseModels.IsNullOrEmpty())
            {
                _logger.Warn(errorMessage);
                return;
            }

            // Unsubscribing before the finish callback means no later completion event reaches
            // this controller once results have been handed over.
            UnsubscribeAcquisitionCompletedEvent();
            _onFinished(importedMediaBaseModels, null);
        }

        private void SubscribeAcquisitionCompletedEvent()
        {
            if (_patientRelatedEventSubscriptions == null)
            {
                _patientRelatedEventSubscriptions = new WeakEventSubscriptionManager(this, _eventAggregator);
                // The subscription is keyed only by the patient's Guid; filtering by order happens
                // afterwards in LoadMediaBaseModels.
                _patientRelatedEventSubscriptions.Subscribe<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnAcquisitionCompleted, _patientModel.Guid);

                _logger.Debug("Subscribe AcquisitionCompletedEvent");
            }
        }


        private void UnsubscribeAcquisitionCompletedEvent()
        {
            if (_patientRelatedEventSubscriptions != null)
            {
                // The handler is removed only if it is registered. The manager is then disposed
                // and the field cleared, so a later subscribe creates a new manager and a repeated
                // call does nothing.
                if (_patientRelatedEventSubscriptions.HasSubscription<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnAcquisitionCompleted))
                {
                    _patientRelatedEventSubscriptions.Unsubscribe<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnAcquisitionCompleted);
                }

                _patientRelatedEventSubscriptions.Dispose();
                _patientRelatedEventSubscriptions = null;

                _logger.Debug("Unsubscribe AcquisitionCompletedEvent");
            }
        }
        #endregion

        private IList<Tuple<IMediaBaseModel, Guid>> LoadMediaBaseModels(IEnumerable<Guid> mediaGuids)
        {
            IList<Tuple<IMediaBaseModel, Guid>> mediaList = new List<Tuple<IMediaBaseModel, Guid>>();

            foreach (Guid mediaGuid in mediaGuids)
            {
                // Each model is loaded before its order is read from the tree. A media whose order
                // lookup gives null, or a different Guid, is dropped. Example: three Guids, two of
                // them under the current order, give a list of two tuples, each pairing a model
                // with its Guid.
                IMediaBaseModel mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(mediaGuid);
                mediaModel.Load();
                if (mediaModel.TryGetOrderFromTree()?.Guid.Equals(_orderModel.Guid) == true)
                {
                    mediaList.Add(new Tuple<IMediaBaseModel, Guid>(mediaModel, mediaGuid));
                }
            }

            return mediaList;
        }

        private void ResetView()
        {
            // Dispatcher.Invoke runs the swap on the wrapper's dispatcher thread and waits for it
            // to finish, whatever thread raised the completion event. An empty Control takes the
            // place of the acquisition view.
            _viewWrapper.Dispatcher.Invoke(() => _viewWrapper.SetView(new System.Windows.Controls.Control()));
        }
    }
