/*
 * Represents one server-described network X-ray device to the client and drives its acquisition
 * page. Update takes over the server's description (name, pages, icon, take types, scan modes),
 * and RefreshCurrentState polls the status URL and maps the API state onto the client's
 * DeviceState. CreateContext or CreateViewsetContext builds an AcquisitionContext around a new
 * WebBrowserController, subscribes to order-state changes and to the static navigation events, and
 * passes Scan as the scan action, which loads the acquisition page with order, patient and culture
 * in the query. When the order turns Scheduled or Completed, or the page asks for it, the workflow
 * moves to device selection or to the media display. Only one context may exist at a time, and
 * disposing it undoes every subscription it made.
 */
using CefSharp;
using CefSharp.Wpf;
using Newtonsoft.Json;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using Evvovik.Api.AppServices.V5.Internal.ClientModule.Events;
using Evvovik.Api.AppServices.V5.Internal.ClientModule.WebView;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Device;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule
{
    /// <summary>
    /// The uid is fixed at construction. Everything else the server reports comes in through Update
    /// and is replaced wholesale on each call.
    /// </summary>
    internal class NetworkDeviceModel : DeviceModelBase, IDeviceModelWithView, IDeviceModelWithSettings
    {
        private readonly INotificationReceiver _notificationReceiver;
        private readonly INotificationSender _notificationSender;
        private readonly IOrderManager _orderManager;
        private readonly IMediaManager _mediaManager;
        private readonly VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.IMediaBaseModelToSummaryHelper _mediaBaseModelToSummaryHelper;
        private readonly IWorkflowManager _workflowManager;
        private readonly ILogger _logger;
        private readonly string _uid;
        
        /// <summary>
        /// Replaced with a new DeviceStateModel on every mapped state change rather than changed in
        /// place, so anyone holding an older instance keeps the older value.
        /// </summary>
        private IDeviceState _currentState;
        private Uri _iconUri;
        private bool _useWholeSpaceForAcquisitionView;
        private string _name;
        /// <summary>
        /// These three URLs are null until the first Update. The settings URL may stay null, and
        /// SettingsViewUrl then returns null.
        /// </summary>
        private Uri _acquisitionViewUrl;
        private Uri _settingsViewUrl;
        private Uri _getDeviceStatusUrl;
        private IEnumerable<IMediaBaseDescriptorModel> _supportedMedia;
        /// <summary>
        /// Non-null exactly while an acquisition context exists. DoCreateContext refuses to run
        /// while it is set, and the dispose handler clears it.
        /// </summary>
        private WebBrowserController _currentHtmlController;
        private readonly ILoggerService _loggerService;
        private readonly IKeyboardCommandDispatcher _keyboardCommandDispatcher;
        private string _location;
        private readonly IFenterixEventAggregator _eventAggregator;
        /// <summary>
        /// May be null, whether from the constructor or from Update; SupportsScanMode then answers
        /// false for every mode.
        /// </summary>
        private ScanMode[] _supportedScanModes;

        /// <summary>
        /// Builds a new info object on each read, which always reports V5.
        /// </summary>
        public DeviceVersionInfo VersionInfo
        {
            get
            {
                return new DeviceVersionInfo { Version = DeviceVersion.V5 };
            }
        }

        public NetworkDeviceModel(
            ILoggerService loggerService,
            INotificationReceiver notificationReceiver,
            INotificationSender notificationSender, IOrderManager orderManager,
            IMediaManager mediaManager,
            VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorManager mediaBaseDescriptorManager,
            VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper,
            IWorkflowManager workflowManager,
            IKeyboardCommandDispatcher keyboardCommandDispatcher,
            IFenterixEventAggregator eventAggregator,
            string uid,
            ScanMode[] supportedScanModes)
        {
            _loggerService = loggerService;
            _notificationReceiver = notificationReceiver;
            _notificationSender = notificationSender;
            _orderManager = orderManager;
            _mediaManager = mediaManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _mediaBaseModelToSummaryHelper = mediaBaseModelToSummaryHelper;
            _keyboardCommandDispatcher = keyboardCommandDispatcher;
            this._eventAggregator = eventAggregator;
            _workflowManager = workflowManager;
            _uid = uid;
            _supportedScanModes = supportedScanModes;
            _logger = loggerService.GetLogger(GetType());

            // Empty until Update supplies take types. Until then GetSupportedMedia returns an
            // empty list, and CheckAvailability rejects any order that has a non-empty primary
            // type.
            _supportedMedia = Enumerable.Empty<IMediaBaseDescriptorModel>();
            // The device counts as Ready until the first Update or refresh replaces this state.
            _currentState = new DeviceStateModel { State = DeviceState.Ready };
        }

        /// <summary>
        /// This only runs after the instance is unreachable, which the static subscriptions
        /// prevent only while an acquisition context holds them.
        /// </summary>
        ~NetworkDeviceModel()
        {
            NavigationEvents.RequestNavigationToMediaWorkspaceHandler -= HandleRequestNavigationToMediaWorkspace;
            NavigationEvents.RequestNavigationToDeviceSelectionHandler-= HandleRequestNavigationToDeviceSelection;
        }

        public string Uid
        {
            get { return _uid; }
        }

        /// <summary>
        /// Set only by Update, from the time the server sends; before that it holds
        /// default(DateTime).
        /// </summary>
        public DateTime LastServerUpdateTime { get; private set; }

        /// <summary>
        /// Takes over what the server knows of the device: its name, state, pages, icon, place, scan modes and
        /// the take types it accepts (classic take types such as "XI"), whose descriptors (by the logical name that each maps to) are the media it supports.
        /// </summary>
        public void Update(string name, Evvovik.Api.AppServices.V5.Types.Device.DeviceState currentDeviceState, Uri acquisitionViewUrl,
            Uri settingsViewUrl, Uri deviceStatusUrl, DateTime lastUpdateTime, Uri iconUri, bool useWholeSpaceForAcquisitionView,
            string[] acceptedTakeTypes, string location, ScanMode[] supportedScanModes, bool showInSettings)
        {
            _name = name;
            _acquisitionViewUrl = acquisitionViewUrl;
            _settingsViewUrl = settingsViewUrl;
            _getDeviceStatusUrl = deviceStatusUrl;
            LastServerUpdateTime = lastUpdateTime;
            _iconUri = iconUri;
            _useWholeSpaceForAcquisitionView = useWholeSpaceForAcquisitionView;
            // A null array counts as empty. A take type with no logical name is dropped, and so is
            // a logical name the descriptor manager does not know. For example, three take types
            // of which one has no logical name and one has an unknown name yield one descriptor.
            // ToList fixes the result, so later reads do not run the conversions again.
            _supportedMedia = (acceptedTakeTypes ?? new string[0]).Select(takeType => DDMediaTypeConverter.TryGetLogicalNameForClassicTakeType(takeType, string.Empty))
                .Where(logicalName => logicalName != null).Select(_mediaBaseDescriptorManager.TryGetByLogicalName).Where(descriptor => descriptor != null).ToList();
            _location = location;
            _supportedScanModes = supportedScanModes;
            // Set before SetCurrentState so that listeners reacting to the CurrentState change
            // already see the new flag. Of the values set here, only CurrentState and Name raise
            // change notifications.
            ShowInSettings = showInSettings;
            SetCurrentState(currentDeviceState);
            RaisePropertyChanged(nameof(Name));
        }
        public Uri SettingsViewUrl
        {
            get
            {
                // A null URL lets callers tell that the device offers no settings page.
                if (_settingsViewUrl == null) return null;
                // culture takes the UI culture's name and language the formatting culture's name,
                // both read from the calling thread at the moment the property is read.
                var customQueryParameters = new
                {
                    culture = Thread.CurrentThread.CurrentUICulture.Name,
                    language = Thread.CurrentThread.CurrentCulture.Name
                };
                // ToQueryString also receives the base URL, and its result is appended directly
                // after that URL's text.
                return new Uri($"{_settingsViewUrl}{customQueryParameters.ToQueryString(_settingsViewUrl)}");
            }
        }

        public override Uri PreviewImage
        {
            get { return _iconUri; }
        }

        /// <summary>
        /// Looked up by the logical name "Image", whatever the server listed as supported.
        /// </summary>
        public override VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorModel GetDefaultMedia()
        {
            return _mediaBaseDescriptorManager.GetByLogicalName("Image");
        }

        public override IList<VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorModel> GetSupportedMedia()
        {
            // Returns a new list on each call, so callers cannot change the device's own list.
            return _supportedMedia.ToList();
        }

        public override int GetRequiredSpace(string descriptorLogicalName)
        {
            // The device reports no space need for any descriptor.
            return 0;
        }
        
        public override string Name
        {
            get { return _name; }
        }
        
        public override IDeviceState CurrentState
        {
            get { return _currentState; }
        }
        
        /// <summary>
        /// Makes a synchronous HTTP GET on the calling thread. The response body must deserialize
        /// with Newtonsoft into the API DeviceState enum.
        /// </summary>
        public override void RefreshCurrentState()
        {
            try
            {
                var wc = new WebClient();
                // Before any Update the URL is null, and the download then throws; that case is
                // handled in the catch like any other failure.
                var resultAsString = wc.DownloadString(_getDeviceStatusUrl);

                var resultAsDeviceState = JsonConvert.DeserializeObject<Evvovik.Api.AppServices.V5.Types.Device.DeviceState>(resultAsString);
                SetCurrentState(resultAsDeviceState);
            }
            catch (Exception e)
            {
                // A network error, bad JSON or an API state with no mapping all end up here.
                _logger.Error($"Could not refresh the current state of the device with UID {_uid} and name '{_name}'.", e);
                // This sets State on the existing state object instead of going through
                // SetCurrentState, so no CurrentState change notification is raised.
                _currentState.State = DeviceState.NotConnected;
            }
        }

        private void SetCurrentState(Evvovik.Api.AppServices.V5.Types.Device.DeviceState resultAsDeviceState)
        {
            // Mapping first means an unmapped state throws before _currentState is touched, so the
            // old state stays in place.
            DeviceState fenterixDeviceState = ToFenterixDeviceState(resultAsDeviceState);
            _currentState = new DeviceStateModel { State = fenterixDeviceState };
            RaisePropertyChanged("CurrentState");
        }

        private static DeviceState ToFenterixDeviceState(Evvovik.Api.AppServices.V5.Types.Device.DeviceState resultAsDeviceState)
        {
            switch (resultAsDeviceState)
            {
                case Evvovik.Api.AppServices.V5.Types.Device.DeviceState.available:
                    return DeviceState.Ok;
                case Evvovik.Api.AppServices.V5.Types.Device.DeviceState.error:
                    return DeviceState.Error;
                case Evvovik.Api.AppServices.V5.Types.Device.DeviceState.inProgress:
                    return DeviceState.Busy;
                case Evvovik.Api.AppServices.V5.Types.Device.DeviceState.rescue:
                    return DeviceState.Rescue;
                case Evvovik.Api.AppServices.V5.Types.Device.DeviceState.unavailable:
                    return DeviceState.Disabled;
                default:
                    // An API state with no FENTERIX counterpart throws here; RefreshCurrentState then
                    // turns that into NotConnected.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public AcquisitionContext CreateContext(IOrderModel orderModel, IPatientModel patientModel)
        {
            // Only the order's Guid is read now; the order and patient are captured, and Scan runs
            // only when the context calls its scan action.
            return DoCreateContext(orderModel.Guid, () => Scan( orderModel, patientModel));
        }

        public AcquisitionContext CreateViewsetContext(IOrderModel orderModel, IPatientModel patientModel, VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel viewsetScan, int orderPosition)
        {
            // Same as CreateContext, but the scan action passes the viewset scan and its position
            // on to the acquisition page.
            return DoCreateContext(orderModel.Guid, () => Scan(orderModel, patientModel, viewsetScan, orderPosition));
        }

        private AcquisitionContext DoCreateContext(Guid orderId, Action onScan)
        {
            // Only one context per device at a time. A second call before the first context is
            // disposed throws here, before any subscription is made.
            if (_currentHtmlController != null)
            {
                throw new Exception("Acquisition context has already been created and must be disposed first.");
            }
            
            // Each context gets its own controller, and that controller's View becomes the
            // context's UI.
            _currentHtmlController = new WebBrowserController(_loggerService, _keyboardCommandDispatcher, _eventAggregator);

            // The device page's navigation requests come through these static events, so only the
            // device whose context shows the page listens, until the context is disposed.
            NavigationEvents.RequestNavigationToMediaWorkspaceHandler += HandleRequestNavigationToMediaWorkspace;
            NavigationEvents.RequestNavigationToDeviceSelectionHandler += HandleRequestNavigationToDeviceSelection;

            // Logs that the order-state listener is registered; the subscription follows on the
            // next statement.
            _logger.Info(string.Format("A new acquisition context is created for order '{0}'. OrderState listener registered.", orderId));
            
            // Delivery is requested on a background thread. The token is kept so the dispose
            // handler can remove exactly this subscription.
            var orderStateChangedNotificationHandle =
                _eventAggregator.GetEvent<OrderStateChangedEvent>()
                    .Subscribe(orderNotification => OrderStateHandler(orderId, orderNotification), FenterixThreadOption.BackgroundThread, true);

            var acquisitionContext = new AcquisitionContext(
                // UI
                _currentHtmlController.View,

                // DISPOSE
                () => AcquisitionContextDisposeHandler(orderId, orderStateChangedNotificationHandle),

                // SCAN
                onScan);

            // If the page fails to load, the controller calls the context's OnGoBack.
            _currentHtmlController.OnLoadError(acquisitionContext.OnGoBack);

            return acquisitionContext;
        }

        /// <summary>
        /// Undoes DoCreateContext in reverse order. Clearing the controller last is what lets a new
        /// context be created afterwards.
        /// </summary>
        private void AcquisitionContextDisposeHandler(Guid orderId, IFenterixSubscriptionToken orderStateChangedNotificationHandle)
        {
            _eventAggregator.GetEvent<OrderStateChangedEvent>().Unsubscribe(orderStateChangedNotificationHandle);
            NavigationEvents.RequestNavigationToMediaWorkspaceHandler -= HandleRequestNavigationToMediaWorkspace;
            NavigationEvents.RequestNavigationToDeviceSelectionHandler -= HandleRequestNavigationToDeviceSelection;
            _currentHtmlController.Dispose();
            _currentHtmlController = null;

            _logger.Info(string.Format("AcquisitionContext for order '{0}' is disposed. OrderState listener deregistered.", orderId));
        }

        /// <summary>
        /// Static, so the order-state handlers of every device model run one at a time, not just
        /// those of this instance.
        /// </summary>
        private static object lockObject = new object();
        private void OrderStateHandler(Guid orderId, OrderStateChangedEventData orderNotification)
        {
            try
            {
                // The whole check-and-navigate sequence runs under the lock, so two notifications
                // cannot trigger workflow steps at the same time.
                lock (lockObject)
                {
                    // Only state changes of this context's own order matter. Other orders are ignored.
                    if (orderNotification.OrderGuid != orderId)
                        return;

                    // The order is read again from the order manager, so the decision uses the
                    // order's current state and not only the notification.
                    var postImportGotAssignedToOrder = _orderManager.GetOrderModel(orderNotification.OrderGuid);
                    _logger.Info(string.Format("Detected an order state change for matching order '{0}'. Order state is now: '{1}'.", orderId, postImportGotAssignedToOrder.State));
                    // Any state other than Scheduled (given up) and Completed (media stored) is
                    // ignored, and the context stays on the acquisition page.
                    switch (postImportGotAssignedToOrder.State)
                    {
                        case OrderState.Scheduled:
                            TryNavigateToDeviceSelection(orderId);
                            break;
                        case OrderState.Completed:
                            TryNavigateToMediaWorkspace(orderId, postImportGotAssignedToOrder);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a workflow step, is logged and not rethrown
                // into the event aggregator.
                _logger.Error(string.Format("Detected an order state change for matching order '{0}', but it was not possible to trigger the display media workflow step.", orderId), e);
            }
        }

        /// <summary>
        /// Static-event handler: it runs only while this instance has an acquisition context.
        /// </summary>
        public void HandleRequestNavigationToMediaWorkspace(object obj, Guid orderId)
        {
            // GetOrderModel may return null. The log then shows "<N/A>" and no navigation takes
            // place.
            var order = _orderManager.GetOrderModel(orderId);
            
            _logger.Info(string.Format("HandleRequestNavigationToMediaWorkspace reeived for order '{0}'. Current order state is: '{1}'.", orderId, order?.State.ToString() ?? "<N/A>"));
            if (order != null)
            {
                // We provided the scanResult to our Api clients meaning the workflow should continue
                // But not by the trigger of the new order state update status but via this event
                TryNavigateToMediaWorkspace(orderId, order);
            }
        }
        
        /// <summary>
        /// Called by the page through the static event. It leads to the same device-selection step
        /// as an order going back to Scheduled.
        /// </summary>
        public void HandleRequestNavigationToDeviceSelection(object obj, Guid orderId)
        {
            var order = _orderManager.GetOrderModel(orderId);
            
            _logger.Info(string.Format("HandleRequestNavigationToDeviceSelection reeived for order '{0}'. Current order state is: '{1}'.", orderId, order?.State.ToString() ?? "<N/A>"));
            if (order != null)
            {
                TryNavigateToDeviceSelection(orderId);
            }
        }

        private void TryNavigateToDeviceSelection(Guid orderId)
        {
            // There is no try despite the method's name: an exception from the workflow step
            // reaches the caller, and the success message is logged only once the step returns.
            _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();
            _logger.Info(string.Format("Transition to device selection page for order '{0}' successfully executed.", orderId));
        }

        private void TryNavigateToMediaWorkspace(Guid orderId, IOrderModel order)
        {
            // The order must implement IAccessOrderModelKey or the cast throws. The media may be
            // null, which the preview call below allows for.
            var mediaRelatedToOrder = _mediaManager.TryGetMediaByOrderId(((IAccessOrderModelKey)order).Key);

            var mediaSummaryContainer = _mediaBaseModelToSummaryHelper.GetMediaContainerForRepresentative(mediaRelatedToOrder);

            // Make sure the thumbs are available
            StaThreadHelper.StaInvoke(() => mediaRelatedToOrder?.CreateOrRefreshPreviewImage());
            
            var activeWorkflowStep = _workflowManager.ActiveWorkflowStep;
            // The step is skipped when no step is active or when the media display is already the
            // active step, which avoids starting it a second time.
            if (activeWorkflowStep != null && !(activeWorkflowStep is DisplayMediaWorkflowStep))
            {
                var displayMediaPayload = new DisplayMediaPayload(mediaSummaryContainer.AsEnumerable(), null);
                _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(displayMediaPayload);
            }

            // Only ApiImport orders send an import-finished notification, carrying the container's
            // guid, this client's guid, the machine name and the patient's guid.
            if (order.ScanMode == ScanMode.ApiImport)
            {
                _notificationSender.Inform(new ImportFinishedNotification(new[] { mediaSummaryContainer.Info.Guid }, _notificationSender.ClientGuid, System.Environment.MachineName, true, order.Patient.Guid));
            }
            _logger.Info(string.Format("Transition to workspace for order '{0}' successfully executed.", orderId));
        }

        public bool UseWholeSpaceForAcquisitionView { get { return _useWholeSpaceForAcquisitionView; } }

        private void Scan(IOrderModel orderModel, IPatientModel patientModel)
        {
            var customQueryParameters = new
            {
                orderGuid = orderModel.Guid,
                patientGuid = patientModel.Guid,
                culture = Thread.CurrentThread.CurrentUICulture.Name,
                language = Thread.CurrentThread.CurrentCulture.Name,                
            };

            // Needs a live controller, so it may only run between creating and disposing a
            // context. A base URL plus orderGuid, patientGuid, culture and language gives the page
            // address.
            _currentHtmlController.NavigateTo($"{_acquisitionViewUrl}{customQueryParameters.ToQueryString(_acquisitionViewUrl)}");
        }

        private void Scan(IOrderModel orderModel, IPatientModel patientModel, VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel viewsetScan, int orderPosition)
        {
            var customQueryParameters = new
            {
                orderGuid = orderModel.Guid,
                patientGuid = patientModel.Guid,
                viewsetScanGuid = viewsetScan.Guid,
                viewSetOrderPosition = orderPosition,
                culture = Thread.CurrentThread.CurrentUICulture.Name,
                language = Thread.CurrentThread.CurrentCulture.Name,
            };

            // Adds viewsetScanGuid and viewSetOrderPosition to the same parameters as the plain
            // Scan.
            _currentHtmlController.NavigateTo($"{_acquisitionViewUrl}{customQueryParameters.ToQueryString(_acquisitionViewUrl)}");
        }

        /// <summary>
        /// Rules: no take type, or a primary of Empty, means any device will do. Otherwise some
        /// supported media must match the primary type. After that, a required secondary of Empty,
        /// or supported media whose secondary is Empty, accepts; failing both, the secondaries must
        /// match exactly.
        /// </summary>
        public override bool CheckAvailability(IOrderModel orderModel)
        {
            // Get the needed primary and secondary acquisition type of the order model
            var orderClassicTakeType = orderModel.OrderMediaType.ClassicTakeType;
            // An order without a take type is accepted even by a device that lists no supported
            // media.
            if (string.IsNullOrWhiteSpace(orderClassicTakeType))
            {
                return true;
            }
            // The order's take type is split into a primary and a secondary part, and these are
            // compared with the parts of each supported medium.
            var primaryType = ClassicTakeTypeHelper.GetPrimaryAcquisitionType(orderClassicTakeType);
            var secondaryType = ClassicTakeTypeHelper.GetSecondaryAcquisitionType(orderClassicTakeType);

            if (primaryType == PrimaryAcquisitionType.Empty)
            {
                return true;
            }

            // Check if the device supports the needed primary acquisition type

            var primaryTypesFound =
                _supportedMedia
                    .Select(mediaBaseDescriptorModel => mediaBaseDescriptorModel.ClassicTakeType)
                    .Select(
                        classicTakeType => new ClassicTakeTypeContainer(
                                                                            ClassicTakeTypeHelper.GetPrimaryAcquisitionType(classicTakeType),
                                                                            ClassicTakeTypeHelper.GetSecondaryAcquisitionType(classicTakeType)))
                    .ToList()
                    .Where(classicTakeTypeContainer => classicTakeTypeContainer.Primary == primaryType).ToList();

            // For example, if the order needs primary P and the device only lists media with other
            // primaries, the device is rejected here, whatever the secondary is.
            if (!primaryTypesFound.Any())
            {
                return false;
            }

            if (secondaryType == SecondaryAcquisitionType.Empty)
            {
                return true;
            }

            // With order (P, S): a medium (P, Empty) accepts at once, while media (P, S2) alone
            // lead to false at the final check.
            var secondaryNoneFound = primaryTypesFound.Any(
                                                             classicTakeTypeContainer => classicTakeTypeContainer.Secondary ==
                                                                                            SecondaryAcquisitionType.Empty);
            if (secondaryNoneFound)
            {
                return true;
            }

            return
                primaryTypesFound.Any(
                    classicTakeTypeContainer => classicTakeTypeContainer.Secondary == secondaryType);
        }

        /// <summary>
        /// Reports true unconditionally, whatever media the server lists.
        /// </summary>
        public override bool IsXRayDevice
        {
            get { return true; }
        }

        public override string Location { get { return _location; } }

        public bool ShowInSettings { get; set; }

        public override bool SupportsScanMode(ScanMode requestedScanMode)
        {
            // A null array gives null, which compared with true yields false.
            return _supportedScanModes?.Any(supportedScanMode => supportedScanMode == requestedScanMode) == true;
        }

        /// <summary>
        /// Has the same effect as the public setter.
        /// </summary>
        public void SetShowInSettings(bool serverDeviceShowInSettings)
        {
            ShowInSettings = serverDeviceShowInSettings;
        }

        // Intermediary helper class to keep track of the classic take type values
        internal class ClassicTakeTypeContainer
        {
            /// <summary>
            /// Each medium's take type is split once into this pair, so the availability checks
            /// only compare stored values.
            /// </summary>
            private readonly PrimaryAcquisitionType _primaryAcquisitionType;
            private readonly SecondaryAcquisitionType _secondaryAcquisitionType;

            internal ClassicTakeTypeContainer(PrimaryAcquisitionType primaryAcquisitionType,
                SecondaryAcquisitionType secondaryAcquisitionType)
            {
                _primaryAcquisitionType = primaryAcquisitionType;
                _secondaryAcquisitionType = secondaryAcquisitionType;
            }

            internal PrimaryAcquisitionType Primary
            {
                get { return _primaryAcquisitionType; }
            }

            internal SecondaryAcquisitionType Secondary
            {
                get { return _secondaryAcquisitionType; }
            }
        }
    }
}
