/*
 * Drives a single-shot X-ray acquisition from configuration values. It registers the configured
 * patient and saves an order for the configured region and type. It then narrows the device
 * manager's X-ray devices to those available for that order that support single scan mode, and
 * either scans at once or shows the exposure view. When an acquisition ends, the volume or raster
 * image under the result's root node is written to the configured image folder, the outcome goes
 * out as a numeric code through the result callback, and then the finish callback runs. Device
 * availability is checked against the order that SetupPatientAndOrder stores, and completion and
 * cancel work is posted to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.ModelService.EventParameters;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.ModelService;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.Exceptions;
using Evvovik.Sidexis.Business.Common.Device;
using Evvovik.Sidexis.Business.Common.Logging;
using WELVEZA.Converter;
using WELVEZA.Helper;
using WELVEZA.License;
using WELVEZA.Presentation;

namespace WELVEZA.Business
{
    public partial class WelvezaModel : NotifyPropertyChangedBase
    {
        #region private members

        private readonly IDeviceManager _deviceManager;

        private readonly IFenterixEventAggregator _eventAggregator;

        private readonly IMediaManager _mediaManager;

        private readonly IPatientManager _patientManager;

        private readonly IPatientRegistrationManager _patientRegistrationManager;

        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

        private readonly IViewConductor _viewConductor;

        private readonly ILoggerService _loggerService;

        private readonly ILogger _logger;

        private readonly IOrderManager _orderManager;

        private readonly WelvezaConfig _welvezaConfig;

        private readonly IRegNoLicenseController _regNoLicenseController;

        /// <summary>
        /// Refilled by GetExistingDevicesFromDeviceManager on each TryToAcquire; exposed read-only
        /// through ExistingDeviceModels.
        /// </summary>
        private readonly List<IDeviceModel> _existingDeviceModels;

        private readonly ModelToExportableImageConverter _modelToExportableImageConverter;

        private readonly ILockManager _lockManager;

        /// <summary>
        /// Set by SetupPatientAndOrder once the order is saved, and replaced by OnOrderChanged when
        /// an order event names the same guid.
        /// </summary>
        private IOrderModel _currentOrder;

        /// <summary>
        /// Holds the OrderEvent handler so Subscribe/UnsubscribeOrderEvents can check whether it is
        /// already attached.
        /// </summary>
        private WeakEventSubscriptionManager _globalEventSubscriptions;

        /// <summary>
        /// Null whenever no acquisition is running; every stop path (closing, cancel, finish, start
        /// failure) resets it to null after stopping it.
        /// </summary>
        private IAcquisitionController _currentAcquisitionController;

        private FinishAction _finishAction;

        /// <summary>
        /// Invoked as (code, media, file path): 0 with media and path after a successful export, 1
        /// with null and an empty path on user cancel, 19 when no device is found.
        /// </summary>
        private HandleResultAction _handleResultAction;

        #endregion private members

        public WelvezaModel([NotNull] IDeviceManager deviceManager,
                           [NotNull] IFenterixEventAggregator eventAggregator,
                           [NotNull] IMediaManager mediaManager,
                           [NotNull] IPatientManager patientManager,
                           [NotNull] IPatientRegistrationManager patientRegistrationManager,
                           [NotNull] IMediaBaseDescriptorManager mediaBaseDescriptorManager,
                           [NotNull] IViewConductor viewConductor,
                           [NotNull] IOrderManager orderManager,
                           [NotNull] ILoggerService loggerService,
                           [NotNull] IRegNoLicenseController regNoLicenseController,
                           [NotNull] WelvezaConfig welvezaConfig,
                           [NotNull] ModelToExportableImageConverter modelToExportableImageConverter,
                           [NotNull] ILockManager lockManager)
        {
            _orderManager = orderManager ?? throw new ArgumentNullException(nameof(orderManager));

            _loggerService = loggerService ?? throw new ArgumentNullException(nameof(loggerService));

            // The logger is taken from loggerService only after loggerService has been
            // null-checked on the previous line, so these two assignments must stay in this order.
            _logger = loggerService.GetLogger(GetType());

            _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));

            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            _mediaManager = mediaManager ?? throw new ArgumentNullException(nameof(mediaManager));

            _patientManager = patientManager ?? throw new ArgumentNullException(nameof(patientManager));

            _patientRegistrationManager = patientRegistrationManager ?? throw new ArgumentNullException(nameof(patientRegistrationManager));

            _mediaBaseDescriptorManager = mediaBaseDescriptorManager ?? throw new ArgumentNullException(nameof(mediaBaseDescriptorManager));

            _viewConductor = viewConductor ?? throw new ArgumentNullException(nameof(viewConductor));

            _regNoLicenseController = regNoLicenseController ?? throw new ArgumentNullException(nameof(regNoLicenseController));

            _welvezaConfig = welvezaConfig ?? throw new ArgumentNullException(nameof(welvezaConfig));

            _modelToExportableImageConverter = modelToExportableImageConverter ?? throw new ArgumentNullException(nameof(modelToExportableImageConverter));

            _lockManager = lockManager;

            // Binds the subscriptions to this instance and the aggregator; only the OrderEvent
            // handler is managed through it here.
            _globalEventSubscriptions = new WeakEventSubscriptionManager(this, _eventAggregator);

            // The embedded placeholder image is exported for every volume acquisition, so checking
            // for it here makes a missing resource fail at construction instead of after a scan
            // has completed.
            if (!Assembly.GetExecutingAssembly().GetManifestResourceNames().Contains("WELVEZA.Resources.WELVEZA.Welveza_VolumeAcquisitionInfo.png"))
            {
                throw new Exception("Could not find resource stream: WELVEZA.Resources.WELVEZA.Welveza_VolumeAcquisitionInfo.png");
            }

            _existingDeviceModels = new List<IDeviceModel>();
        }

        #region public members

        public IReadOnlyCollection<IDeviceModel> ExistingDeviceModels => _existingDeviceModels;

        /// <summary>
        /// SetupPatientAndOrder calls this on every run; the HasSubscription check keeps repeated
        /// calls from attaching OnOrderChanged more than once. The handler is delivered on the UI
        /// thread.
        /// </summary>
        public void SubscribeOrderEvents()
        {
            if (_globalEventSubscriptions.HasSubscription<OrderEvent, OrderEventData>(new Action<OrderEventData>(OnOrderChanged)))
            {
                return;
            }

            _logger.Debug("Subscribe OrderEvent");

            _globalEventSubscriptions.Subscribe<OrderEvent, OrderEventData>(OnOrderChanged, FenterixThreadOption.UIThread);
        }

        public void UnsubscribeOrderEvents()
        {
            // Mirrors SubscribeOrderEvents: returns quietly when the handler is not attached.
            if (!_globalEventSubscriptions.HasSubscription<OrderEvent, OrderEventData>(new Action<OrderEventData>(OnOrderChanged)))
            {
                return;
            }

            _logger.Debug("Unsubscribe OrderEvent");

            _globalEventSubscriptions.Unsubscribe<OrderEvent, OrderEventData>(OnOrderChanged);
        }

        public void SetFinishAction(FinishAction finishAction)
        {
            _finishAction = finishAction;
        }

        public void SetHandleResultAction(HandleResultAction handleResultAction)
        {
            _handleResultAction = handleResultAction;
        }

        public void TryToAcquire()
        {
            // The device list is rebuilt first because availability depends on the current order,
            // which may have changed since the last call.
            GetExistingDevicesFromDeviceManager();
            TryToAcquireInternal();
        }

        public void OnClosing()
        {
            _logger.Info("Operation canceled by user");

            // The controller is stopped and dropped before the cancel result (code 1) is reported
            // and the finish callback runs.
            _currentAcquisitionController?.Stop();
            _currentAcquisitionController = null;

            _handleResultAction?.Invoke(1, null, "");
            _finishAction();
        }

        #endregion public members

        #region private members

        /// <summary>
        /// Flattens the node and its descendants. A lone node is returned if it is a raster image.
        /// A scan with exactly one child yields that child if it is a raster image. Example: [scan,
        /// raster] gives the raster, [scan, raster, raster] gives null, and [volume] gives null
        /// because the cast fails.
        /// </summary>
        private static IRasterImageModel TryFindXRayRasterImageAcquisition(object media)
        {
            var mediaList = ((IMediaBaseModel)media).MeAndDescendants().ToList();

            if (mediaList.Count == 1)
            {
                return mediaList[0] as IRasterImageModel;
            }

            if (mediaList.Count == 2 && mediaList[0] is IScanModel)
            {
                return mediaList[1] as IRasterImageModel;
            }

            return null;
        }

        private void GetExistingDevicesFromDeviceManager()
        {
            using (var context = new DeviceManagerContext(_deviceManager))
            {
                // Cleared before refilling so repeated calls do not accumulate duplicates.
                _existingDeviceModels.Clear();

                // Filters run in order: X-ray devices only, then availability for _currentOrder,
                // then support for ScanMode.Single, matching the single scan mode the order is
                // saved with.
                IEnumerable<IDeviceModel> supportedDevicesEnumeration = _deviceManager.ExistingDeviceModels.Where(x => x.IsXRayDevice).Where(device => device.CheckAvailability(_currentOrder)).Where(device => device.SupportsScanMode(ScanMode.Single));
                
                _existingDeviceModels.AddRange(supportedDevicesEnumeration);

                // Notifies bindings that the device list was replaced, since the list object
                // itself stays the same.
                RaisePropertyChanged(nameof(ExistingDeviceModels));
            }
        }

        private void StartController(Func<IAcquisitionController> controllerFactory)
        {
            try
            {
                // The factory result is stored before Start so that a failing Start still leaves
                // the controller in place for HandleAcquisitionControllerStartException to stop.
                _currentAcquisitionController = controllerFactory.Invoke();

                _currentAcquisitionController.Start();
            }
            catch (SidexisDeviceException exception)
            {
                _logger.Error("Error calling DoScan on an device", exception);

                // 99 is the generic error code; only device errors from the "WelvezaErrors"
                // namespace pass their own number through to the result.
                int errorNumber = 99;
                if (exception.ErrorNamespace == "WelvezaErrors")
                {
                    errorNumber = exception.ErrorNumber;
                }

                HandleAcquisitionControllerStartException(errorNumber);
            }
            catch (Exception e)
            {
                // Any other failure, including one thrown by the factory itself, is reported with
                // the generic code 99.
                _logger.Error("Error calling DoScan on an device", e);

                HandleAcquisitionControllerStartException(99);
            }
        }

        private void FinishAction(IList<Tuple<IMediaBaseModel, Guid>> media, string proposedWorkspaceType)
        {
            // Runs on the UI thread through BeginInvoke, so the caller returns before the export
            // happens.
            void UICallback()
            {
                _currentAcquisitionController?.Stop();

                _currentAcquisitionController = null;

                // All media pairs must share one root node; Single throws on an empty list or on
                // differing roots, and that exception is raised inside the dispatched callback.
                var rootModel = media.Select(mediaGuidPair => mediaGuidPair.Item1.RootNode).Distinct().Single();
                // A volume anywhere under the root takes precedence; otherwise the root is checked
                // for a single raster or a scan with one raster child.
                IMediaBaseModel mediaModel = rootModel.GetSelfAndAllChildrenModels().FirstOrDefault(mediaBaseModel => mediaBaseModel is IVolumeModel) ?? TryFindXRayRasterImageAcquisition(rootModel);

                if (mediaModel != null)
                {
                    OnAcquisitionCompleted(mediaModel);
                }
                else
                {
                    // In this branch no result callback is made; only the finish callback below
                    // runs.
                    _logger.Error("There was no media found suitable to export!");
                }

                _finishAction();
            }

            new UIDispatcherContext().BeginInvoke((Action)UICallback);
        }


        private void CancelAction()
        {
            void UICallback()
            {
                _logger.Info("DoScan(): the operation has been canceled.");

                // If there is no controller, or it refuses to stop, the callback returns without
                // reporting anything and the acquisition keeps running.
                if (_currentAcquisitionController == null || !_currentAcquisitionController.CanStop(true))
                {
                    return;
                }

                _currentAcquisitionController.Stop();
                _currentAcquisitionController = null;

                // Reports code 1 with no media and an empty path, the same result as a user close.
                _handleResultAction(1, null, "");
                _finishAction();
            }

            new UIDispatcherContext().BeginInvoke((Action)UICallback);
        }

        private void OnOrderChanged(OrderEventData orderEventData)
        {
            // Events for other orders, or any event arriving before an order exists, are ignored.
            if (_currentOrder == null || _currentOrder.Guid != orderEventData.OrderGuid)
            {
                return;
            }

            // Reloads the saved order so later availability checks and take-type lookups see its
            // changes.
            _currentOrder = _orderManager.GetOrderModel(_currentOrder.Guid);
        }

        #endregion private members

        // Order and patient logic

        public bool SetupPatientAndOrder()
        {
            // Returns true only after the order is saved and stored in _currentOrder; a failed
            // patient registration or any exception (including the ambiguity exception from
            // RegisterNewOrExistingPatient) yields false.
            try
            {
                // Clears any previously registered patient before the configured one is
                // registered.
                UnregisterPatient();
                var patient = RegisterNewOrExistingPatient();
                if (patient == null)
                {
                    _logger.Error("[SetupPatientAndOrder] RegisterNewOrExistingPatient() failed");
                    return false;
                }

                _logger.Info($"Current patient guid: {patient.Guid}");

                SubscribeOrderEvents();

                // The descriptor's logical name is derived from the region and type strings
                // concatenated with no separator.
                var mediaBaseDescriptor =
                    (IMediaBaseDescriptorModel)_mediaBaseDescriptorManager.GetByLogicalName(DDMediaTypeConverter.GetBaseLogicalNameForClassicTakeTypeOrder(_welvezaConfig.Info_Regio + _welvezaConfig.Info_Type));

                IOrderModel orderModelTemp = (IOrderModel)_orderManager.CreateOrderModel(patient, mediaBaseDescriptor, OrderExecutionMode.SidexisManaged);

                string classicTakeType = ClassicTakeTypeHelper.TryGetToothNumberFromTakeTypeAndRegio(_welvezaConfig.Info_Type, _welvezaConfig.Info_Regio);

                // The take-type string is added only when the order has a region list and a value
                // could be derived from the configured type and region.
                if (orderModelTemp.ClassicRegions != null && classicTakeType != null)
                {
                    orderModelTemp.ClassicRegions.Add(classicTakeType);
                }

                // Single scan mode matches the device filter used in
                // GetExistingDevicesFromDeviceManager.
                orderModelTemp.ScanMode = ScanMode.Single;
                _orderManager.SaveOrder(orderModelTemp);
                // Assigned only after SaveOrder returns, so a failing save leaves the previous
                // order in place.
                _currentOrder = orderModelTemp;
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"[SetupPatientAndOrder] An exception was caught during initialization: '{ex}'");
            }

            return false;
        }

        private IPatientModel RegisterNewOrExistingPatient()
        {
            var patientInfo = new PatientInfo(_welvezaConfig.Patient_FirstName, _welvezaConfig.Patient_LastName, _welvezaConfig.Patient_Birthdate, _welvezaConfig.Patient_Id, readOnly: false);

            _logger.Info("PatientInfo created after reading in file");

            // Matching is done on the configured name, birthdate and id; more than one match
            // throws instead of guessing a patient.
            var matches = _patientManager.GetPatients(patientInfo, false).ToArray();

            if (matches.Length > 1)
            {
                var matchesStr = string.Join(", ", matches.Select(match => $"'{match.Guid}'").ToList());
                throw new FenterixInvalidDataException("The patient data is ambiguous. Following matching patients were found: " + matchesStr);
            }

            var registeredPatientModel = matches.FirstOrDefault();

            if (registeredPatientModel == null)
            {
                // Register new patient
                registeredPatientModel = _patientManager.CreateOrUpdate((IPatientEditModel)_patientManager.GetOrCreateFromPatientInfo(patientInfo));
            }

            try
            {
                var lockRequest = new LockRequest(registeredPatientModel.Guid,
                    LockLevel.Exclusive,
                    LockType.Patient);

                // An exclusive patient lock is held while a deleted patient is restored and the
                // patient is registered; the inner finally releases it even when those steps
                // throw.
                _lockManager.AcquireLock(lockRequest);

                try
                {
                    if (registeredPatientModel.IsDeleted)
                    {
                        registeredPatientModel = _patientManager.UndeletePatient(registeredPatientModel);
                    }

                    _patientRegistrationManager.RegisterPatient(registeredPatientModel);
                    return registeredPatientModel;
                }
                finally
                {
                    _lockManager.ReleaseLock(lockRequest);
                }
            }
            catch
            {
                // Any exception from locking, restoring or registering lands here, so the method
                // returns null and SetupPatientAndOrder reports false.
                _logger.Error("[RegisterNewOrExistingPatient] Patient can not be locked");
            }

            return null;
        }

        internal void UnregisterPatient()
        {
            // Registering null clears the registration; nothing is done when no patient is
            // registered.
            var patientModel = _patientRegistrationManager.RegisteredPatient;
            if (patientModel == null)
            {
                return;
            }

            _patientRegistrationManager.RegisterPatient(null);
        }

        public string GetCurrentOrdersClassicTakeType()
        {
            // Requires SetupPatientAndOrder to have succeeded, since _currentOrder is dereferenced
            // directly.
            return _currentOrder.OrderMediaType.ClassicTakeType;
        }

        // Acquisition

        private void TryToAcquireInternal()
        {
            _logger.Info(@"[LogAcquisitionTypeAndRegio] Type:  '" + _welvezaConfig.Info_Type + @"'");
            _logger.Info(@"[LogAcquisitionTypeAndRegio] Regio: '" + _welvezaConfig.Info_Regio + @"'");
            // Three outcomes: exactly one device scans immediately without UI, several devices
            // show the exposure view, and none reports code 19 and finishes.
            var deviceModels = _existingDeviceModels;
            if (deviceModels.Any())
            {
                if (deviceModels.Count == 1)
                {
                    _logger.Info("[TryToAcquireInternal] One suitable device was found. Acquisition will start without showing WELVEZA UI.");
                    // The window handle is registered before DoScan because no WELVEZA view is
                    // shown in this path.
                    _viewConductor.RegisterWindowHandle();
                    DoScan(deviceModels.Single());
                    return;
                }

                _logger.Info("[TryToAcquireInternal] More than one suitable device were found. WELVEZA UI will be shown now.");

                foreach (var existingUnitModel in _existingDeviceModels)
                {
                    if (existingUnitModel == null)
                    {
                        _logger.Warn("existingUnitModel was null");
                        continue;
                    }

                    // Each device's state is refreshed on its own background thread so the
                    // exposure view can open without waiting for slow devices.
                    ThreadHelper.CreateBackgroundThread(existingUnitModel.RefreshCurrentState).Start();
                }
            }
            else
            {
                _logger.Warn("[TryToAcquireInternal] Couldn't find a suitable device. WELVEZA will hide now.");
                _handleResultAction(19, null, "");
                _finishAction();
                return;
            }

            _viewConductor.ShowViewForModelType<ExposureViewModel>();
        }

        private void OnAcquisitionCompleted(IMediaBaseModel mediaBaseModel)
        {
            // 0 stays the code only when the file is written; the finally block always reports the
            // code, media and path, even after the early returns below.
            var orderErrorCode = 0;
            var filePath = "";
            try
            {
                if (mediaBaseModel == null)
                {
                    _logger.Error("[OnAcquisitionCompleted] Cannot process MediaBaseModel, because it is null.");
                    // A null model gives code 99; a model without loaded acquisition info gives
                    // 37.
                    orderErrorCode = 99;
                    return;
                }

                if (mediaBaseModel.AcquisitionInfo == null)
                {
                    _logger.Error("[OnAcquisitionCompleted] Cannot process MediaBaseModel, because its acquisition info is not loaded.");
                    orderErrorCode = 37;
                    return;
                }

                ExportableImage exportableImage;
                PixelFormat sourcePixelFormat;
                BitmapPalette palette;
                var rasterImage = mediaBaseModel as IRasterImageModel;
                if (rasterImage != null)
                {
                    // Metadata is refreshed before conversion so the converter sees current
                    // acquisition info.
                    mediaBaseModel.RefreshMetadata();

                    // The negated client key check and the frame configuration are passed straight
                    // to the converter; the first decoded frame then supplies the source pixel
                    // format and palette.
                    exportableImage = (ExportableImage)_modelToExportableImageConverter.FromRasterImage(rasterImage, _welvezaConfig.Config_FileFormat, !_regNoLicenseController.CheckClientKey(), rasterImage.AcquisitionInfo.MediaFrameConfiguration);

                    BitmapSource bitmapImage = ((BitmapDecoder)exportableImage.BitmapDecoder).Frames[0];
                    sourcePixelFormat = bitmapImage.Format;
                    palette = bitmapImage.Palette;
                }
                else if (mediaBaseModel is IVolumeModel)
                {
                    // Volumes are exported as the embedded placeholder PNG, treated as Gray8 with
                    // no palette.
                    exportableImage = new ExportableImage(Assembly.GetExecutingAssembly().GetManifestResourceStream("WELVEZA.Resources.WELVEZA.Welveza_VolumeAcquisitionInfo.png"));
                    sourcePixelFormat = PixelFormats.Gray8;
                    palette = null;
                }
                else
                {
                    _logger.Error("[OnAcquisitionCompleted] Cannot process MediaBaseModel, because it is not a raster image and not a volume.");
                    orderErrorCode = 99;
                    return;
                }

                // May map the source format to Gray8 depending on the 8-bit configuration flag.
                PixelFormat destinationPixelFormat = DetermineDestinationPixelFormatAndPreventUnwantedConversion(sourcePixelFormat);

                // Save exportable image as file to disk
                filePath = CreateFilePathForImageExport(mediaBaseModel);
                // filePath is assigned before writing, so a write failure reports its error code
                // together with the path that was attempted.
                new ImageConverter(_logger).WriteImageFile(filePath, _welvezaConfig.Config_FileFormat, exportableImage, destinationPixelFormat, palette);
            }
            catch (TimeoutException ex)
            {
                // Exceptions map to codes: timeout 14, insufficient memory 11, access denied 16,
                // other I/O 31, anything else 99.
                orderErrorCode = 14;
                _logger.Error($"[OnAcquisitionCompleted] Can't export acquired media. Exception: {ex}");
            }
            catch (InsufficientMemoryException ex)
            {
                orderErrorCode = 11;
                _logger.Error($"[OnAcquisitionCompleted] Can't export acquired media. Exception: {ex}");
            }
            catch (UnauthorizedAccessException ex)
            {
                orderErrorCode = 16;
                _logger.Error($"[OnAcquisitionCompleted] Can't export acquired media. Exception: {ex}");
            }
            catch (IOException ex)
            {
                orderErrorCode = 31;
                _logger.Error($"[OnAcquisitionCompleted] Can't export acquired media. Exception: {ex}");
            }
            catch (Exception ex)
            {
                orderErrorCode = 99;
                _logger.Error($"[OnAcquisitionCompleted] Can't export acquired media. Exception: {ex}");
            }
            finally
            {
                _handleResultAction(orderErrorCode, mediaBaseModel, filePath);
            }
        }

        private string CreateFilePathForImageExport(IMediaBaseModel mediaBaseModel)
        {
            // The configured format is appended directly after the media guid; for example a
            // format of ".png" yields the guid followed by ".png" inside the image data folder.
            return Path.Combine(_welvezaConfig.Config_ImageDataPath, $"{mediaBaseModel.Guid}{_welvezaConfig.Config_FileFormat}");
        }

        /// <summary>
        /// Indexed8 and Gray8 pass through unchanged, and other formats pass through unless the
        /// 8-bit flag is set. Example: Bgra32 with the flag set becomes Gray8; with the flag
        /// cleared it stays Bgra32.
        /// </summary>
        private PixelFormat DetermineDestinationPixelFormatAndPreventUnwantedConversion(PixelFormat pixelFormat)
        {
            if (pixelFormat == PixelFormats.Indexed8)
            {
                return pixelFormat;
            }
            else if (pixelFormat == PixelFormats.Gray8)
            {
                return pixelFormat;
            }
            else if (!_welvezaConfig.Config_fAssure8Bit)
            {
                return pixelFormat;
            }

            // Convert to Gray8
            return PixelFormats.Gray8;
        }

        private void HandleAcquisitionControllerStartException(int errorNumber)
        {
            // Stopping is attempted but a failure is only logged, and the controller is cleared in
            // finally either way, so the error result and the finish callback are always reached.
            try
            {
                _currentAcquisitionController?.Stop();
            }
            catch (Exception e)
            {
                _logger.Error("Could not stop the acquisition controller in the error case.", e);
            }
            finally
            {
                _currentAcquisitionController = null;
            }

            _handleResultAction(errorNumber, null, "");
            _finishAction();
        }
    }
}
