/*
 * Represents one server-registered device as a device model whose acquisition and settings screens
 * are web pages. Update takes over the server data and turns the accepted take types into media
 * descriptors, which drive GetSupportedMedia and CheckAvailability. CreateContext and
 * CreateViewsetContext build an AcquisitionContext around one WebBrowserController. Only one
 * context may exist until its dispose handler unsubscribes and disposes the controller. While a
 * context exists, order state changes for its order drive the workflow: Scheduled returns to
 * device selection, and Completed shows the order's media. Device state comes from Update or from
 * polling the status URL, and is mapped to the platform's states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using Evvovik.Api.AppServices.V3.Internal.ClientModule.WebView;
using Evvovik.Api.AppServices.V3.Types.Device;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using DeviceState = Evvovik.Api.AppServices.V3.Types.Device.DeviceState;

namespace Evvovik.Api.AppServices.V3.Internal.ClientModule
{
    internal class NetworkDeviceModel : DeviceModelBase, IDeviceModelWithView
    {
        private readonly INotificationClient _notificationClient;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IOrderManager _orderManager;
        private readonly IMediaManager _mediaManager;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IMediaBaseModelToSummaryHelper _mediaBaseModelToSummaryHelper;
        private readonly IWorkflowManager _workflowManager;
        private readonly ILogger _logger;
        private readonly string _uid;
        /// <summary>
        /// Starts as Connecting until the first Update or refresh. SetCurrentState replaces it with
        /// a new object, whereas the refresh failure path changes the existing object's State.
        /// </summary>
        private IDeviceState _currentState;
        private Uri _iconUri;
        private bool _useWholeSpaceForAcquisitionView;
        private string _name;
        private Uri _acquisitionViewUrl;
        private Uri _settingsViewUrl;
        private Uri _getDeviceStatusUrl;
        /// <summary>
        /// Empty until Update, and never null, because Update substitutes an empty array for null
        /// take types.
        /// </summary>
        private IEnumerable<IMediaBaseDescriptorModel> _supportedMedia;
        /// <summary>
        /// Non-null exactly while an acquisition context exists; DoCreateContext refuses to create
        /// a second one.
        /// </summary>
        private WebBrowserController _currentHtmlController;
        private ILoggerService _loggerService;

        public NetworkDeviceModel(ILoggerService loggerService, INotificationClient notificationClient, IOrderManager orderManager, IMediaManager mediaManager, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper, IWorkflowManager workflowManager, IFenterixEventAggregator eventAggregator, string uid)
        {
            _loggerService = loggerService;
            _notificationClient = notificationClient;
            _orderManager = orderManager;
            _mediaManager = mediaManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _mediaBaseModelToSummaryHelper = mediaBaseModelToSummaryHelper;
            _workflowManager = workflowManager;
            _eventAggregator = eventAggregator;
            _uid = uid;
            _logger = loggerService.GetLogger(GetType());
            _supportedMedia = Enumerable.Empty<IMediaBaseDescriptorModel>();
            _currentState = new DeviceStateModel {State = VelnoLin.Business.DeviceManagement.Contracts.DeviceState.Connecting};
        }

        public string Uid => _uid;

        /// <summary>
        /// Takes over what the server knows of the device: its name, state, pages, icon and the take types it
        /// accepts (classic take types such as "XI"), whose descriptors (by the logical name that each maps to) are the media it supports.
        /// </summary>
        public void Update(string name, DeviceState currentDeviceState, Uri acquisitionViewUrl, Uri settingsViewUrl,
            Uri deviceStatusUrl, DateTime lastUpdateTime, Uri iconUri, bool useWholeSpaceForAcquisitionView, string[] acceptedTakeTypes)
        {
            _name = name;
            _acquisitionViewUrl = acquisitionViewUrl;
            _settingsViewUrl = settingsViewUrl;
            _getDeviceStatusUrl = deviceStatusUrl;
            LastServerUpdateTime = lastUpdateTime;
            _iconUri = iconUri;
            _useWholeSpaceForAcquisitionView = useWholeSpaceForAcquisitionView;
            // Each take type is mapped to a logical name, and each logical name to a descriptor.
            // Take types without a logical name, and names without a descriptor, are silently
            // dropped. Example: three take types of which one has no logical name give at most two
            // descriptors. ToList runs the lookups once, here, rather than on every later read.
            _supportedMedia = (acceptedTakeTypes ?? new string[0]).Select(takeType => DDMediaTypeConverter.TryGetLogicalNameForClassicTakeType(takeType, string.Empty))
                .Where(logicalName => logicalName != null).Select(_mediaBaseDescriptorManager.TryGetByLogicalName).Where(descriptor => descriptor != null).ToList();
            // If the state value has no mapping, the exception propagates to the caller after the
            // fields above are already set, and the Name change is not raised.
            SetCurrentState(currentDeviceState);
            RaisePropertyChanged(nameof(Name));
        }

        /// <summary>
        /// Set only by Update; the manager compares it for equality to skip unchanged server
        /// entries.
        /// </summary>
        public DateTime LastServerUpdateTime { get; private set; }

        public Uri SettingsViewUrl
        {
            get
            {
                if (_settingsViewUrl == null)
                    return null;

                // Two-letter ISO names are used here, for example "de" for de-DE, whereas Scan
                // sends full culture names such as "de-DE".
                var queryStringParams = new
                {
                    language = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName,
                    culture = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName
                };

                // The URL is rebuilt on every read, so it follows the calling thread's current
                // cultures.
                return new Uri(_settingsViewUrl + queryStringParams.ToQueryString(_settingsViewUrl));
            }
        }

        public override Uri PreviewImage => _iconUri;

        public override IMediaBaseDescriptorModel GetDefaultMedia()
        {
            // Always the "Image" descriptor, whatever the device's supported media are.
            return _mediaBaseDescriptorManager.GetByLogicalName("Image");
        }

        public override IList<IMediaBaseDescriptorModel> GetSupportedMedia()
        {
            // Returns a new list on each call, so callers cannot alter the stored descriptors.
            return _supportedMedia.ToList();
        }

        public override int GetRequiredSpace(string descriptorLogicalName)
        {
            // Reports that no space is needed for any descriptor.
            return 0;
        }

        public override string Name => _name;

        public override IDeviceState CurrentState => _currentState;

        public override void RefreshCurrentState()
        {
            try
            {
                var wc = new System.Net.WebClient();

                // The download runs synchronously on the calling thread.
                var resultAsString = wc.DownloadString(_getDeviceStatusUrl);
                var resultAsDeviceState = JsonConvert.DeserializeObject<DeviceState>(resultAsString);

                // An unknown state value makes ToFenterixDeviceState throw, and the catch below
                // handles it.
                SetCurrentState(resultAsDeviceState);
            }
            catch (Exception ex)
            {
                _logger.Error($"Could not refresh the current state of the device with UID {_uid} and name '{_name}'.", ex);
                // Network, parse and mapping failures all end here, marking the existing state
                // object NotReady without raising a CurrentState change.
                _currentState.State = VelnoLin.Business.DeviceManagement.Contracts.DeviceState.NotReady;
            }
        }

        private void SetCurrentState(DeviceState resultAsDeviceState)
        {
            // NotConnected maps to Disconnected; the other members map by equal name, and any
            // other value throws ArgumentOutOfRangeException.
            var currentState = ToFenterixDeviceState(resultAsDeviceState);

            _currentState = new DeviceStateModel { State = currentState };
            RaisePropertyChanged(nameof(CurrentState));
        }

        private static VelnoLin.Business.DeviceManagement.Contracts.DeviceState ToFenterixDeviceState(DeviceState resultAsDeviceState)
        {
            switch (resultAsDeviceState)
            {
                case DeviceState.AbsolutelyNotReady:
                    return VelnoLin.Business.DeviceManagement.Contracts.DeviceState.AbsolutelyNotReady;
                case DeviceState.NotReady:
                    return VelnoLin.Business.DeviceManagement.Contracts.DeviceState.NotReady;
                case DeviceState.Ready:
                    return VelnoLin.Business.DeviceManagement.Contracts.DeviceState.Ready;
                case DeviceState.NotConnected:
                    return VelnoLin.Business.DeviceManagement.Contracts.DeviceState.Disconnected;
                case DeviceState.Connected:
                    return VelnoLin.Business.DeviceManagement.Contracts.DeviceState.Connected;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public AcquisitionContext CreateContext(IOrderModel orderModel, IPatientModel patientModel)
        {
            // The order Guid becomes the filter key for order notifications, and the scan stays
            // deferred until the AcquisitionContext invokes it.
            return DoCreateContext(orderModel.Guid, () => Scan(orderModel, patientModel));
        }

        public AcquisitionContext CreateViewsetContext(IOrderModel orderModel, IPatientModel patientModel, IScanModel viewsetScan, int orderPosition)
        {
            return DoCreateContext(orderModel.Guid, () => Scan(orderModel, patientModel, viewsetScan, orderPosition));
        }

        private AcquisitionContext DoCreateContext(Guid orderId, Action onScan)
        {
            if (_currentHtmlController != null)
            {
                throw new Exception("Acquisition context has already been created and must be disposed first.");
            }

            _currentHtmlController = new WebBrowserController(_loggerService);
            _logger.Info($"A new acquisition context is created for order '{orderId}'. OrderState listener registered.");

            // The handler captures orderId, so notifications for other orders are ignored, and it
            // runs on a background thread.
            var orderStateChangedNotificationHandle = _eventAggregator.GetEvent<OrderStateChangedEvent>().Subscribe(orderNotification => OrderStateHandler(orderId, orderNotification), FenterixThreadOption.BackgroundThread, true);

            
            // The dispose callback closes over this token, so exactly this subscription is removed
            // when the context is disposed.
            var acquisitionContext = new AcquisitionContext(_currentHtmlController.View,
                () => AcquisitionContextDisposeHandler(orderId, orderStateChangedNotificationHandle), onScan);
            // When the browser reports a load error, it calls the context's OnGoBack.
            _currentHtmlController.OnLoadError(acquisitionContext.OnGoBack);
            return acquisitionContext;
        }

        /// <summary>
        /// Unsubscribes first so no order handler runs against the disposed controller. Clearing
        /// the field afterwards lets the next DoCreateContext succeed.
        /// </summary>
        private void AcquisitionContextDisposeHandler(Guid orderId, IFenterixSubscriptionToken orderStateChangedNotificationHandle)
        {
            _eventAggregator.GetEvent<OrderStateChangedEvent>().Unsubscribe(orderStateChangedNotificationHandle);
            _currentHtmlController.Dispose();
            _currentHtmlController = null;
            _logger.Info($"AcquisitionContext for order '{orderId}' is disposed. OrderState listener deregistered.");
        }

        private void OrderStateHandler(Guid orderId, OrderStateChangedEventData orderNotification)
        {
            try
            {
                // Only do something if the notification belongs to the order of this context
                if (orderNotification.OrderGuid != orderId)
                {
                    return;
                }

                // Reloads the order so the switch sees its current state, not the notification's.
                var orderModel = _orderManager.GetOrderModel(orderNotification.OrderGuid);

                _logger.Info($"Detected an order state change for matching order '{orderId}'. Order state is now: '{orderModel.State}'.");

                switch (orderModel.State)
                {
                    // Other states fall through the switch and change nothing.
                    case OrderState.Scheduled:
                    {
                        _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();

                        _logger.Info($"Transition to device selection page for order '{orderId}' successfully executed.");
                        break;
                    }
                    case OrderState.Completed:
                    {
                        // TryGet may return null, which the ?. call below allows for.
                        var mediaRelatedToOrder = _mediaManager.TryGetMediaByOrderId(((IAccessOrderModelKey)orderModel).Key);

                        var mediaSummaryContainer = _mediaBaseModelToSummaryHelper.GetMediaContainerForRepresentative(mediaRelatedToOrder);

                        // Runs through StaThreadHelper, because this handler runs on a background
                        // thread.
                        StaThreadHelper.StaInvoke(() =>
                        {
                            mediaRelatedToOrder?.CreateOrRefreshPreviewImage();
                        });

                        var currentStep = _workflowManager.ActiveWorkflowStep;

                        // Switches to the media display only when some workflow step is active and
                        // it is not already the display step; otherwise the change is just logged.
                        if (currentStep != null && !(currentStep is DisplayMediaWorkflowStep))
                        {
                            var payload = new DisplayMediaPayload(new[] { mediaSummaryContainer }, null);

                            _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(payload);
                        }

                        _logger.Info($"Transition to workspace for order '{orderId}' successfully executed.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the order lookup, the media steps or the workflow is logged
                // here and not rethrown.
                _logger.Error($"Detected an order state change for matching order '{orderId}', but it was not possible to trigger the display media workflow step.", ex);
            }
        }

        public bool UseWholeSpaceForAcquisitionView => _useWholeSpaceForAcquisitionView;

        private void Scan(IOrderModel orderModel, IPatientModel patientModel)
        {
            // The anonymous object's property names become the query parameter names.
            var queryStringParams = new
            {
                orderId = orderModel.Guid,
                patientId = patientModel.Guid,
                language = System.Threading.Thread.CurrentThread.CurrentUICulture.Name,
                culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name
            };

            // Needs _currentHtmlController to be set, which holds when this runs as the scan
            // action of a live context.
            _currentHtmlController.NavigateTo(_acquisitionViewUrl + queryStringParams.ToQueryString(_acquisitionViewUrl));
        }

        private void Scan(IOrderModel orderModel, IPatientModel patientModel, IScanModel viewsetScan, int orderPosition)
        {
            var queryStringParams = new
            {
                orderId = orderModel.Guid,
                patientId = patientModel.Guid,
                viewsetId = viewsetScan.Guid,
                orderPosition,
                language = System.Threading.Thread.CurrentThread.CurrentUICulture.Name,
                culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name
            };

            _currentHtmlController.NavigateTo(_acquisitionViewUrl + queryStringParams.ToQueryString(_acquisitionViewUrl));
        }

        public override bool CheckAvailability(IOrderModel orderModel)
        {
            // The order's classic take type is compared with the device's supported take types by
            // their primary and secondary acquisition types.
            var mediaType = orderModel.OrderMediaType.ClassicTakeType;

            // If we don't know which acquisition type this media type belongs to,
            //   we have to assume that this device is also available.
            if (string.IsNullOrWhiteSpace(mediaType))
            {
                return true;
            }

            var primaryType = ClassicTakeTypeHelper.GetPrimaryAcquisitionType(mediaType);
            var secondaryType = ClassicTakeTypeHelper.GetSecondaryAcquisitionType(mediaType);

            // A take type with no primary type gives no basis to exclude the device.
            if (primaryType == PrimaryAcquisitionType.Empty)
            {
                return true;
            }

            // Keeps only supported take types with the same primary type as the order.
            var classicTakeTypeContainer = _supportedMedia.Select(mediaBaseDescriptorModel => mediaBaseDescriptorModel.ClassicTakeType)
                .Select(classicTakeType => new ClassicTakeTypeContainer(ClassicTakeTypeHelper.GetPrimaryAcquisitionType(classicTakeType), ClassicTakeTypeHelper.GetSecondaryAcquisitionType(classicTakeType))).ToList()
                    .Where(container => container.Primary == primaryType).ToList();

            // Example: with an order of primary P, if the supported types only have primaries Q or
            // R, the device is unavailable.
            if (!classicTakeTypeContainer.Any())
            {
                return false;
            }


            if (secondaryType == SecondaryAcquisitionType.Empty)
            {
                return true;
            }

            // A supported type of primary P with an empty secondary accepts any secondary, so an
            // order (P, S) passes here.
            if (classicTakeTypeContainer.Any(container => container.Secondary == SecondaryAcquisitionType.Empty))
            {
                return true;
            }

            // Otherwise the secondary must match exactly: (P, S) passes against (P, S) and fails
            // when only (P, S2) is supported.
            return classicTakeTypeContainer.Any(container => container.Secondary == secondaryType);
        }

        /// <summary>
        /// Every network device reports itself as an X-ray device.
        /// </summary>
        public override bool IsXRayDevice => true;

        /// <summary>
        /// An immutable pair of a take type's primary and secondary acquisition types, used only by
        /// CheckAvailability.
        /// </summary>
        internal class ClassicTakeTypeContainer
        {
            private readonly PrimaryAcquisitionType _primaryAcquisitionType;
            private readonly SecondaryAcquisitionType _secondaryAcquisitionType;

            internal ClassicTakeTypeContainer(PrimaryAcquisitionType primaryAcquisitionType, SecondaryAcquisitionType secondaryAcquisitionType)
            {
                _primaryAcquisitionType = primaryAcquisitionType;
                _secondaryAcquisitionType = secondaryAcquisitionType;
            }

            internal PrimaryAcquisitionType Primary => _primaryAcquisitionType;

            internal SecondaryAcquisitionType Secondary => _secondaryAcquisitionType;
        }
    }
}
