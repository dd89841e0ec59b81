/*
 * Keeps two observable lists of labelled items describing the root medium of one media frame, for
 * display in a widget. One list is a fixed set: acquisition title, date, descriptor, name,
 * anatomic regions, patient age, hardware, dose and technician. The other holds acquisition
 * details, and each appears only when its value renders as non-empty text. The constructor starts
 * asynchronous, weakly held subscriptions to media, media info and anatomic region events, and
 * Dispose removes them. A matching media or media info event updates the model and then rebuilds
 * both lists on the UI dispatcher.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.MediaInfoWidgets;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;


namespace VelnoLin.Shell.Widgets.MediaInfo
{
    public partial class MediaFrameInfoWidgetViewModel : NotifyPropertyChangedBase, IWidgetViewModel
    {
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly INotifyPropertyChangedTalkThroughListener _notifyPropertyChangedTalkThroughListener;
        private readonly WidgetVisualizationInfo _visualizationInfo;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly ISiteManager _siteManager;
        private readonly IMediaFrameInfoWidget _frameModel;
        private readonly ILoggerService _loggerService;
        private readonly IDialogService _dialogService;
        private readonly INotificationManager _notificationManager;
        private readonly INotificationSendingManager _notificationSendingManager;
        /// <summary>
        /// Holds items created by the last rebuild that need disposing; each rebuild disposes and
        /// clears them before making new ones, and here only the dimensions item is added.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Owned by this instance: it is created with this as owner and is disposed by
        /// DeregisterFromNotificationsAndEventsAsync once all subscriptions are removed.
        /// </summary>
        private readonly WeakEventSubscriptionManager _eventSubscriptions;
        /// <summary>
        /// Backing field for ExposureMeterInfo, replaced on each rebuild of the optional list.
        /// </summary>
        private IExposureMeterInfo _exposureMeterInfo;

        #region Ctor

        /// <summary>
        /// Only siteManager, mediaDescriptorNameResolver and
        /// notifyPropertyChangedTalkThroughListener are asserted, and visualizationInfo throws
        /// ArgumentNullException; the other dependencies are stored as given. Registration is
        /// started with an async void call that is not awaited, so the constructor can return
        /// before the subscriptions exist, and an exception raised inside it does not reach the
        /// caller.
        /// </summary>
        public MediaFrameInfoWidgetViewModel(
            IUIDispatcherContext dispatcherContext,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener,
            WidgetVisualizationInfo visualizationInfo,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            ISiteManager siteManager,
            IMediaFrameInfoWidget frameModel,
            ILoggerService loggerService,
            IDialogService dialogService,
            IFenterixEventAggregator eventAggregator,
            INotificationManager notificationManager,
            INotificationSendingManager notificationSendingManager,
            IMediaManager mediaManager)
        {
            Assertion.NotNull(siteManager, nameof(siteManager));
            Assertion.NotNull(mediaDescriptorNameResolver, nameof(mediaDescriptorNameResolver));
            Assertion.NotNull(notifyPropertyChangedTalkThroughListener, nameof(notifyPropertyChangedTalkThroughListener));

            _visualizationInfo = visualizationInfo ?? throw new ArgumentNullException(nameof(visualizationInfo));
            _dispatcherContext = dispatcherContext;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _siteManager = siteManager;
            _mediaManager = mediaManager;
            _notifyPropertyChangedTalkThroughListener = notifyPropertyChangedTalkThroughListener;

            _frameModel = frameModel;
            _loggerService = loggerService;
            _dialogService = dialogService;
            _notificationManager = notificationManager;
            _notificationSendingManager = notificationSendingManager;
            _eventSubscriptions = new WeakEventSubscriptionManager(this, eventAggregator);

            // The collections must exist before registration starts, because event handlers clear
            // and refill them.
            StaticAdditionalInfo = new ObservableCollection<object>();
            OptionalAdditionalInfo = new ObservableCollection<object>();

            RegisterForNotificationsAndEventsAsync();
        }

        #endregion Ctor

        public ObservableCollection<object> StaticAdditionalInfo { get; }

        public ObservableCollection<object> OptionalAdditionalInfo { get; }

        #region Interface implementations

        public IWidgetModel Model => _frameModel;

        /// <summary>
        /// Recomputed on every read from the model's readiness for its current context.
        /// </summary>
        public bool IsEnabled => _frameModel.IsReadyForContext(_frameModel.Context);
        public WidgetCategoryViewModel Category => _visualizationInfo.Category;

        public WidgetPresentationSize PresentationSize => _visualizationInfo.PresentationSize;
        public string Id => Model.Id;
        public string Group => null;
        public bool HighLightWhenDisabled => false;

        /// <summary>
        /// Deregistration is fire-and-forget, so Dispose can return while unsubscription is still
        /// running.
        /// </summary>
        public void Dispose()
        {
            DeregisterFromNotificationsAndEventsAsync();
        }

        public IExposureMeterInfo ExposureMeterInfo
        {
            get => _exposureMeterInfo;
            // CompareSetRaiseProperty receives the property through an expression so the change
            // notification carries the name ExposureMeterInfo.
            private set => CompareSetRaiseProperty(ref _exposureMeterInfo, value, () => ExposureMeterInfo);
        }

        #endregion Interface implementations

        #region Class implementation

        /// <summary>
        /// When the root medium or its root node is missing or disposed, it returns without
        /// subscribing, so this widget never refreshes. A root node without a patient throws
        /// instead. Only the media changed subscription is filtered by the patient guid; the other
        /// two receive every event, and their handlers compare guids themselves. All handlers run
        /// on a background thread, which is why list changes are marshalled to the dispatcher.
        /// </summary>
        private async void RegisterForNotificationsAndEventsAsync()
        {
            if (_frameModel.MediaRoot == null || _frameModel.MediaRoot.IsDisposed
                || _frameModel.MediaRoot.RootNode == null || _frameModel.MediaRoot.RootNode.IsDisposed)
                return;

            if (_frameModel.MediaRoot.RootNode.Patient == null)
                throw new InvalidOperationException("Media without a patient are not allowed.");

            // ConfigureAwait(false) lets the remaining subscriptions continue on whatever thread
            // completes this one.
            await _eventSubscriptions
                .SubscribeAsync<MediaChangedEvent, MediaChangedEventArgument>(OnMediaChangedEvent,
                _frameModel.MediaRoot.RootNode.Patient.Guid, CancellationToken.None, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);

            await _eventSubscriptions
                .SubscribeAsync<MediaInfoChangedEvent, MediaInfoChangedEventArgs>(OnMediaInfoChangedEvent,
                CancellationToken.None, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);

            await _eventSubscriptions.SubscribeAsync<AnatomicRegionChangedEvent, AnatomicRegionChangedEventArgs>(HandleAnatomicRegionsChanged, CancellationToken.None, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);
        }

        private async void DeregisterFromNotificationsAndEventsAsync()
        {
            // Unsubscription is awaited before Dispose so the manager is not disposed while it is
            // still removing handlers.
            await _eventSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
            _eventSubscriptions.Dispose();
        }

        /// <summary>
        /// Dereferences MediaRoot without a null check; it is read only after callers have
        /// confirmed MediaRoot is set.
        /// </summary>
        private IGeneralAcquisitionInfo GeneralAcquisitionInfo =>
            _frameModel.MediaRoot.AcquisitionInfo.General;

        /// <summary>
        /// Skips empty as well as null values, because the value is judged by its ToString text.
        /// For example, a null ExposureTime gives null text and adds nothing, and GetTempleWidth
        /// returning an empty string adds nothing. label and name are cast to string, so a
        /// non-string argument throws InvalidCastException.
        /// </summary>
        private static void AddIfNotNull(ICollection<object> collection, object label, object value, object name, string unit = null)
        {
            var valueString = value?.ToString();

            if (!string.IsNullOrEmpty(valueString))
            {
                collection.Add(new MediaInfoItem((string)label, valueString, unit) { Name = (string)name });
            }
        }

        /// <summary>
        /// Events are already filtered to the patient; this also requires the medium guid to match.
        /// The new name is copied onto the model before the rebuild so that the title and name
        /// items read it. NewMediaInfo is used without a null check.
        /// </summary>
        private void OnMediaChangedEvent(MediaChangedEventArgument mediaChangedEventArgs)
        {
            if (_frameModel?.MediaRoot == null || mediaChangedEventArgs == null)
                return;

            if (_frameModel.MediaRoot.Guid.Equals(mediaChangedEventArgs.MediumGuid))
            {
                _frameModel.MediaRoot.Name = mediaChangedEventArgs.NewMediaInfo.Name;
                OnMediaRootChanged();
            }
        }

        /// <summary>
        /// Metadata is reloaded from the source before the rebuild so the new items read current
        /// acquisition values.
        /// </summary>
        private void OnMediaInfoChangedEvent(MediaInfoChangedEventArgs mediaChangedEventArgs)
        {
            if (_frameModel?.MediaRoot == null || mediaChangedEventArgs == null)
                return;

            if (_frameModel.MediaRoot.Guid.Equals(mediaChangedEventArgs.MediaGuid))
            {
                _frameModel.MediaRoot.RefreshMediaBaseMetadata();
                OnMediaRootChanged();
            }
        }

        /// <summary>
        /// Posted to the UI thread because the handlers run on a background thread and the
        /// collections are bound to the view. Earlier dimension items are disposed first so they
        /// stop tracking their frame. Both lists are cleared before the null check, so they stay
        /// empty when the root medium is gone.
        /// </summary>
        private void OnMediaRootChanged()
        {
            _dispatcherContext.BeginInvoke(() =>
                {
                    foreach (var disposable in _disposables)
                        disposable.Dispose();
                    _disposables.Clear();

                    StaticAdditionalInfo.Clear();
                    OptionalAdditionalInfo.Clear();

                    if (_frameModel?.MediaRoot == null)
                        return;

                    // The static list is built first; building the optional list also updates
                    // ExposureMeterInfo.
                    StaticAdditionalInfo.AddRange(CreateStaticAdditionalInfo());
                    OptionalAdditionalInfo.AddRange(CreateOptionalAdditionalInfo());
                });
        }

        /// <summary>
        /// Returns the age in whole years from birth date to acquisition date as invariant-culture
        /// text. It returns an empty string when either date is missing or GetYearsDifference
        /// returns -1. The static list still shows the item with an empty value, because static
        /// items are not filtered.
        /// </summary>
        private string GetPatientAge()
        {
            var acquisitionDateTime = GeneralAcquisitionInfo.AcquisitionDateTime;

            DateTime? birthDate = _frameModel.MediaRoot?.RootNode?.Patient?.BirthDate;

            if (acquisitionDateTime.HasValue && birthDate.HasValue)
            {
                var age = birthDate.Value.GetYearsDifference(acquisitionDateTime.Value);

                if (age != -1)
                    return age.ToString(CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        /// <summary>
        /// The name of the radiology technician assigned to the order that the media belongs to; empty when
        /// there is none, which hides the value.
        /// </summary>
        private string GetRadiologyTech()
        {
            return (_frameModel.MediaRoot.TryGetOrderFromTree() as IAccessRadiologyTech)?.RadiologyTech?.FullName ?? string.Empty;
        }

        /// <summary>
        /// Maps the jaw form to a localized label; a missing or unlisted value gives an empty
        /// string, so AddIfNotNull drops the row.
        /// </summary>
        private string GetJawForm()
        {
            var jawFormEnum = GeneralAcquisitionInfo.JawForm;

            if (!jawFormEnum.HasValue)
                return string.Empty;

            switch (jawFormEnum.Value)
            {
                case JawFormEnum.Regular:
                    return WidgetResources.Label_MediaFrameInfoWidgetView_regular;
                case JawFormEnum.Pointed:
                    return WidgetResources.Label_MediaFrameInfoWidgetView_pointed;
                case JawFormEnum.Angular:
                    return WidgetResources.Label_MediaFrameInfoWidgetView_angular;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Same mapping as GetJawForm for the temple width, with the same empty result for missing
        /// or unlisted values.
        /// </summary>
        private string GetTempleWidth()
        {
            var optionalTempleWidth = GeneralAcquisitionInfo.TempleWidth;

            if (!optionalTempleWidth.HasValue)
                return string.Empty;

            switch (optionalTempleWidth.Value)
            {
                case TempleWidthEnum.Small:
                    return WidgetResources.Label_MediaFrameInfoWidgetView_small;
                case TempleWidthEnum.Medium:
                    return WidgetResources.Label_MediaFrameInfoWidgetView_medium;
                case TempleWidthEnum.Large:
                    return WidgetResources.Label_MediaFrameInfoWidgetView_large;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Divides the stored value by 1000 and formats it with no decimals in the current culture;
        /// for example, 12400 becomes 12.4 and then "12". A missing value returns null rather than
        /// an empty string, and either way the row is dropped.
        /// </summary>
        private string GetForheadBrace()
        {
            var optionalTempleWidth = GeneralAcquisitionInfo.ForheadBrace;

            if (!optionalTempleWidth.HasValue)
                return null;

            double roundTo = optionalTempleWidth.Value / 1000.0;
            return roundTo.ToString("F0");
        }

        /// <summary>
        /// Every item here is added even when its value is empty. Exception: the dose row is
        /// editable when the root medium allows a custom DAP, read-only when it has an effective
        /// DAP, and absent otherwise.
        /// </summary>
        private IEnumerable<object> CreateStaticAdditionalInfo()
        {
            var staticInfos = new List<object>();

            staticInfos.Add(new MediaInfoItemTitle(WidgetResources.Label_MediaFrameInfoWidgetView_AcquisitionTitle, _frameModel.MediaRoot, _loggerService, _dialogService) { Name = "AcquisitionTitle" });

            staticInfos.Add(new MediaInfoItem(WidgetResources.Label_MediaFrameInfoWidgetView_AcquisitionDate,
                _frameModel.MediaRoot.GetAcquisitionDateTimeLabel(), null) { Name = "AquisitionDate" });

            staticInfos.Add(new MediaInfoItem(WidgetResources.Label_MediaFrameInfoWidgetView_ProgrammBaseName,
                _mediaDescriptorNameResolver.ShortName(_frameModel.MediaRoot.MediaDescriptor, null), null) { Name = "MediaDescriptor" });

            staticInfos.Add(new MediaInfoItemClassicTakeType(WidgetResources.Label_MediaFrameInfoWidgetView_MediaName, _siteManager.IsDentalChartFDI, _frameModel.MediaRoot, _notifyPropertyChangedTalkThroughListener) { Name = "MediaName" });

            // This editor is the item that HandleAnatomicRegionsChanged finds later by type. It is
            // built from the context's root medium rather than from _frameModel.MediaRoot.
            staticInfos.Add(new MediaInfoAnatomicRegionEditor(WidgetResources.Label_MediaFrameInfoWidgetView_AnatomicRegions, _frameModel.Context.MediaRoot, _siteManager, _loggerService, _dialogService, _dispatcherContext, _mediaManager) { Name = "AnatomicRegion" });

            staticInfos.Add(new MediaInfoItem(WidgetResources.Label_MediaFrameInfoWidgetView_PatientAge,
                GetPatientAge(), WidgetResources.Units_MediaFrameInfoWidgetView_PatientAge) { Name = "PatientAge" });

            staticInfos.Add(new MediaInfoItem(WidgetResources.Label_MediaFrameInfoWidgetView_hardware,
                GeneralAcquisitionInfo.Hardware, null) { Name = "Hardware" });

            if (_frameModel.MediaRoot.IsAllowedToSetCustomDap)
            {
                staticInfos.Add(new MediaInfoItemEditableDap(WidgetResources.Label_MediaFrameInfoWidgetView_Dap, _frameModel.Context.MediaRoot, WidgetResources.Units_MediaFrameInfoWidgetView_Dap, _loggerService, _dialogService, _notificationManager, _notificationSendingManager) { Name = "Dap" });
            }
            else if (_frameModel.MediaRoot.EffectiveDap != null)
            {
                staticInfos.Add(new MediaInfoItem(WidgetResources.Label_MediaFrameInfoWidgetView_Dap,
                MediaInfoItemEditableDap.GetDapDisplay(_frameModel.MediaRoot), WidgetResources.Units_MediaFrameInfoWidgetView_Dap) { Name = "MediaRootDap" });
            }

            staticInfos.Add(new MediaInfoItem(WidgetResources.Label_MediaFrameInfoWidgetView_ExecutingUser,
                  GetRadiologyTech(), null) { Name = "ExecutingUser" });

            return staticInfos;
        }

        private IEnumerable<object> CreateOptionalAdditionalInfo()
        {
            var optionalInfos = new List<object>();

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_RadiationDuration, GeneralAcquisitionInfo.ExposureTime, "RadiationDuration", WidgetResources.Units_MediaFrameInfoWidgetView_RadiationDuration);

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_XRayTubeCurrent, GeneralAcquisitionInfo.XRayTubeCurrent, nameof(GeneralAcquisitionInfo.XRayTubeCurrent), WidgetResources.Units_MediaFrameInfoWidgetView_XRayTubeCurrent);

            // Formats the voltage as a whole number in the current culture, so 70.4 gives "70"; a
            // null voltage formats to an empty string and the row is skipped.
            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_XRayTubeVoltage, string.Format("{0:0}", GeneralAcquisitionInfo.XRayTubeVoltage), nameof(GeneralAcquisitionInfo.XRayTubeVoltage), WidgetResources.Units_MediaFrameInfoWidgetView_XRayTubeVoltage);

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_tripodHeight, GeneralAcquisitionInfo.TripodPosition, "TripodHeight", WidgetResources.Units_MediaFrameInfoWidgetView_tripodHeight);

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_templeWidth, GetTempleWidth(), nameof(GeneralAcquisitionInfo.TempleWidth));

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_forheadSupport, GetForheadBrace(), "ForheadSupport", WidgetResources.Units_MediaFrameInfoWidgetView_forheadSupport);

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_SequenceID, GeneralAcquisitionInfo.SequenceID, nameof(GeneralAcquisitionInfo.SequenceID));

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_jawForm, GetJawForm(), nameof(GeneralAcquisitionInfo.JawForm));

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_acquisitionDriver, GeneralAcquisitionInfo.AcquisitionDriver, "AquicisitionDriver");

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_producer, GeneralAcquisitionInfo.Producer, nameof(IGeneralAcquisitionInfo.Producer));

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_XRayDetectorSerialNo, GeneralAcquisitionInfo.CameraSerial, "CamSerial");

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_DeviceSerial, GeneralAcquisitionInfo.DeviceSerial, nameof(IGeneralAcquisitionInfo.DeviceSerial));

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_TubeSerial, GeneralAcquisitionInfo.TubeSerial, nameof(IGeneralAcquisitionInfo.TubeSerial));

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_DiaphragmSerial, GeneralAcquisitionInfo.DiaphragmSerial, nameof(IGeneralAcquisitionInfo.DiaphragmSerial));

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_SoftwareVersion, GeneralAcquisitionInfo.SoftwareVersion, nameof(IGeneralAcquisitionInfo.SoftwareVersion));

            AddIfNotNull(optionalInfos, WidgetResources.Label_MediaFrameInfoWidgetView_ImageProcessingVersion, GeneralAcquisitionInfo.ImageProcessingSoftwareVersion, "ImageProcessingVersion");

            // Dimensions appear only when the context is a raster image frame. The item is kept in
            // _disposables so the next rebuild disposes it.
            var frameModel = _frameModel.Context as IMediaFrameRasterImageModel;

            if (frameModel != null)
            {
                var dimensions = new MediaInfoItemDimensions(WidgetResources.Label_MediaFrameInfoWidgetView_dimensions, frameModel) { Name = "Dimensions" };
                optionalInfos.Add(dimensions);
                _disposables.Add(dimensions);
            }

            // Runs on the UI thread inside the rebuild, so the property change for
            // ExposureMeterInfo is raised there.
            ExposureMeterInfo = _frameModel.MediaRoot.AcquisitionInfo.ExposureMeterInfo;

            return optionalInfos;
        }

        /// <summary>
        /// Runs on a background thread. It refreshes the anatomic region editor from the last
        /// rebuild in place rather than rebuilding both lists, and it does nothing when no editor
        /// exists yet. The refresh is posted to the dispatcher only when the current thread
        /// requires it.
        /// </summary>
        private void HandleAnatomicRegionsChanged(AnatomicRegionChangedEventArgs anatomicRegionChangedEventArgs)
        {
            var mediaInfoAnatomicRegionEditor = StaticAdditionalInfo.OfType<MediaInfoAnatomicRegionEditor>().FirstOrDefault();
            if (mediaInfoAnatomicRegionEditor == null)
                return;

            if (_dispatcherContext.IsDispatchRequired)
            {
                _dispatcherContext.BeginInvoke(() => mediaInfoAnatomicRegionEditor.RefreshAnatomicRegions());
            }
            else
            {
                mediaInfoAnatomicRegionEditor.RefreshAnatomicRegions();
            }
        }

        #endregion Class implementation
    }
}
