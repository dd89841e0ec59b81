/*
 * Drives the exposure selection screen: it lists the current patient's orders, shows the known
 * devices grouped by location, and starts an acquisition on a device for the selected order. After
 * construction, Init must be called to set the patient, the preparation callback and the FMX and
 * continuing orders, and to register the view with the layout manager. Aggregator events reload
 * the orders or refresh the device view on the UI thread. A timer refreshes the delta times of the
 * ambient orders. Dispose undoes the registrations and subscriptions.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Client.OrderSource;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.Help;

#endregion

namespace Evvovik.Exposure.Client.ViewModels
{
    public class ExposureViewModel : NotifyPropertyChangedBase, IDisposable
    {
        #region fields & properties

        /// <summary>
        /// Makes Dispose idempotent, so a second call neither unregisters the view nor unsubscribes
        /// again.
        /// </summary>
        private bool _isDisposed;

        protected IMediaDescriptorNameResolver MediaDescriptorNameResolver { get; }

        protected IOrderManager OrderManager { get; }

        protected IFenterixEventAggregator EventAggregator { get; }

        protected ILayoutManager LayoutManager { get; }

        protected IPatientManager PatientManager { get; }

        protected IConfirmMessageController ConfirmMessageController { get; }

        protected IHelpManager HelpManager { get; }

        protected IViewsetQueryService ViewsetQueryService { get; }

        protected ILogger Logger { get; }

        protected static string LoggerName { get; } = "Exposure";

        protected static string DevicesGroupDescriptionLocation { get; } = "Location";

        protected static int TimerDefaultInSeconds { get; } = 5;


        /// <summary>
        /// Created and started in the constructor. Its ticks drive HandleTimerTick until Dispose
        /// stops it.
        /// </summary>
        protected DispatcherTimer Timer { get; set; }

        protected IPatientModel CurrentPatientModel { get; set; }


        /// <summary>
        /// Set by Init. Dispose unregisters it and disposes its inner view when that view is
        /// IDisposable.
        /// </summary>
        protected LayoutableView ExposureSelectionView { get; set; }

        /// <summary>
        /// Default collection view over the device manager's ExistingDeviceModels, grouped by the
        /// Location property.
        /// </summary>
        public ICollectionView Devices { get; }
        /// <summary>
        /// Set by Init. Acquire calls it for X-ray devices with the device and the current
        /// SelectedOrder.
        /// </summary>
        protected Action<IDeviceModel, IScheduledOrderSource> ShowPreparationView { get; set; }
        /// <summary>
        /// When true, SelectedOrder is reported as not changeable and ShouldBeEnabled additionally
        /// requires viewset templates.
        /// </summary>
        protected bool IsFmxDeviceSelection { get; set; }
        /// <summary>
        /// Set by Init. It is appended last to Orders on every reload and is the fallback selection
        /// when the previous order guid is no longer listed.
        /// </summary>
        protected IScheduledOrderSource ContinuingOrder { get; private set; }
        /// <summary>
        /// Assigned only when Init runs with isFmxDeviceSelection true. It is then appended to
        /// Orders on every reload.
        /// </summary>
        protected IScheduledOrderSource FmxOrder { get; private set; }
        /// <summary>
        /// True only while Devices.Refresh runs. Acquire ignores requests during that window.
        /// </summary>
        protected bool DeviceRefreshingBlocker { get; set; }
        protected IScheduledOrderSource ProtectedSelectedOrder { get; set; }

        public ICommand AcquireCommand { get; }


        public bool IsPatientRegistered => CurrentPatientModel != null;

        public bool IsSelectedOrderChangeable => !IsFmxDeviceSelection && IsPatientRegistered;

        public IScheduledOrderSource SelectedOrder
        {
            get { return ProtectedSelectedOrder; }
            // Every assignment refreshes the device view before storing the value and raises
            // PropertyChanged, even when the value is unchanged.
            set
            {
                RefreshDevices(null);
                ProtectedSelectedOrder = value;
                RaisePropertyChanged(() => SelectedOrder);
            }
        }

        /// <summary>
        /// Rebuilt from scratch on each reload. Its first entry is always a fresh NewOrderSource.
        /// </summary>
        public ObservableCollection<IScheduledOrderSource> Orders { get; } = new ObservableCollection<IScheduledOrderSource>();

        #endregion

        #region ctor

        public ExposureViewModel(IMediaDescriptorNameResolver mediaDescriptorNameResolver, IFenterixEventAggregator eventAggregator, IOrderManager orderManager, IDeviceManager deviceManager,
                                 ILayoutManager layoutManager, IPatientManager patientManager, IViewsetQueryService viewsetQueryService, ILoggerService loggerService,
                                 IConfirmMessageController confirmMessageController, IHelpManager helpManager)
        {
            MediaDescriptorNameResolver = mediaDescriptorNameResolver;
            EventAggregator = eventAggregator;
            OrderManager = orderManager;
            LayoutManager = layoutManager;
            PatientManager = patientManager;
            ViewsetQueryService = viewsetQueryService;
            Logger = loggerService.GetLogger(LoggerName);
            ConfirmMessageController = confirmMessageController;
            HelpManager = helpManager;
            // CanExecute is false for any parameter that is not an IDeviceModel; otherwise
            // ShouldBeEnabled decides.
            AcquireCommand = new FenterixUICommand(device => Acquire(device as IDeviceModel), device => device is IDeviceModel model && ShouldBeEnabled(model));
            Devices = CollectionViewSource.GetDefaultView(deviceManager.ExistingDeviceModels);
            Devices.GroupDescriptions.Add(new PropertyGroupDescription(DevicesGroupDescriptionLocation));

            // Dispose unsubscribes these three handlers.
            EventAggregator.GetEvent<DeviceRegisteredEvent>().Subscribe(RefreshDevices, FenterixThreadOption.UIThread, true);
            EventAggregator.GetEvent<DeviceUnregisteredEvent>().Subscribe(RefreshDevices, FenterixThreadOption.UIThread, true);
            EventAggregator.GetEvent<OrderStateChangedEvent>().Subscribe(HandleOrderRepositoryChange, FenterixThreadOption.UIThread, true);
            Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(TimerDefaultInSeconds) };
            Timer.Tick += HandleTimerTick;
            Timer.Start();
        }

        /// <summary>
        /// Reloads orders only for the patient given to Init, and keeps the current selection by
        /// order guid when it survives the reload.
        /// </summary>
        private void HandleOrderRepositoryChange(OrderStateChangedEventData orderEventData)
        {
            if (CurrentPatientModel != null && CurrentPatientModel.Guid == orderEventData.PatientGuid)
            {
                // With no selection or no OrderModel, Guid.Empty is passed, so the fallback chain
                // in RefreshOrdersAndGetSelected decides.
                SelectedOrder = RefreshOrdersAndGetSelected(SelectedOrder?.OrderModel?.Guid ?? Guid.Empty);
            }
        }

        /// <summary>
        /// Re-evaluates the whole device view. The blocker flag around the refresh makes Acquire
        /// ignore clicks during it.
        /// </summary>
        private void RefreshDevices(IDeviceModel deviceModel)
        {
            DeviceRefreshingBlocker = true;
            Devices.Refresh();
            DeviceRefreshingBlocker = false;
        }

        /// <summary>
        /// Builds Orders in this sequence: the new-order entry, the patient's frontend orders
        /// wrapped as AmbientOrderSource, then FmxOrder, then ContinuingOrder. It returns the entry
        /// to select.
        /// </summary>
        private IScheduledOrderSource RefreshOrdersAndGetSelected(Guid currentOrderGuid)
        {
            Orders.Clear();

            NewOrderSource newOrderSource = new NewOrderSource(OrderManager);
            Orders.Add(newOrderSource);
            // Without a patient, only the new-order entry is listed, and it is returned as the
            // selection.
            if (CurrentPatientModel == null)
            {
                return newOrderSource;
            }

            Orders.AddRange(OrderManager.GetOrdersForFrontend(false, true, CurrentPatientModel).Select(order => new AmbientOrderSource(MediaDescriptorNameResolver, OrderManager, order)));
            if (FmxOrder != null)
            {
                Orders.Add(FmxOrder);
            }
            if (ContinuingOrder != null)
            {
                Orders.Add(ContinuingOrder);
            }

            // Preference order is the guid match, then ContinuingOrder, then the new-order entry.
            // For example, if guid G is no longer listed and ContinuingOrder is null, the
            // new-order entry is selected.
            return TryGetByGuid(currentOrderGuid) ?? ContinuingOrder ?? newOrderSource;
        }

        private IScheduledOrderSource TryGetByGuid(Guid guid)
        {
            // Entries without an OrderModel never match. SingleOrDefault throws
            // InvalidOperationException if two entries carry the same order guid.
            return Orders.SingleOrDefault(order => order.OrderModel != null && order.OrderModel.Guid == guid);
        }

        #endregion

        #region methods

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            if (ExposureSelectionView != null)
            {
                LayoutManager.UnregisterView(ExposureSelectionView);
                (ExposureSelectionView.View as IDisposable)?.Dispose();
            }
            if (Timer != null)
            {
                Timer.Stop();
                Timer.Tick -= HandleTimerTick;
            }

            EventAggregator.GetEvent<OrderStateChangedEvent>().Unsubscribe(HandleOrderRepositoryChange);
            EventAggregator.GetEvent<DeviceUnregisteredEvent>().Unsubscribe(RefreshDevices);
            EventAggregator.GetEvent<DeviceRegisteredEvent>().Unsubscribe(RefreshDevices);
        }

        /// <summary>
        /// Only IAmbientOrderSource entries are updated. Other entries in Orders are skipped.
        /// </summary>
        protected virtual void HandleTimerTick(object sender, EventArgs e)
        {
            foreach (IAmbientOrderSource ambientOrderSource in Orders.OfType<IAmbientOrderSource>())
            {
                ambientOrderSource.RefreshDeltaTime();
            }
        }

        protected void Acquire(IDeviceModel device)
        {
            // Null devices and requests made during a device refresh return without any action.
            if (device == null || DeviceRefreshingBlocker)
            {
                return;
            }

            if (device.IsXRayDevice)
            {
                // Any exception from the preparation callback is logged and reported to the user
                // as a scan error instead of propagating.
                try
                {
                    ShowPreparationView(device, SelectedOrder);
                }
                catch (Exception exception)
                {
                    Logger.Error("Could not show preparation view.", exception);
                    ConfirmMessageController.Show(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(Resources.Properties.Resources.ErrorWhileDoScan, null));
                }
            }
            else
            {
                // Non-X-ray devices scan directly. They use PatientManager.CurrentPatientModel,
                // not the patient passed to Init.
                device.DoScan(null, PatientManager.CurrentPatientModel);
            }
        }

        /// <summary>
        /// The steps must keep their order. The order guid is captured and FmxOrder and
        /// ContinuingOrder are set before RefreshOrdersAndGetSelected, because the reload appends
        /// them and falls back to ContinuingOrder. The view is then created and registered.
        /// </summary>
        public void Init(IPatientModel currentPatientModel, IScheduledOrderSource currentOrderSource, Action<IDeviceModel, IScheduledOrderSource> showPreparationView, bool isFmxDeviceSelection, IScheduledOrderSource continuingOrderSource)
        {
            CurrentPatientModel = currentPatientModel;
            Guid currentOrderGuid = currentOrderSource?.OrderModel?.Guid ?? Guid.Empty;
            ShowPreparationView = showPreparationView;
            IsFmxDeviceSelection = isFmxDeviceSelection;
            ContinuingOrder = continuingOrderSource;
            if (isFmxDeviceSelection)
            {
                FmxOrder = currentOrderSource;
            }
            SelectedOrder = RefreshOrdersAndGetSelected(currentOrderGuid);

            ExposureSelectionView = new LayoutableView(new Views.ExposureView(this), VelnoLin.Tools.Context.ContextCategory.FrontEnd, HelpManager, $"{typeof(Views.ExposureView).FullName}");
            ExposureSelectionView.RegisterContextHelp(Help.HelpFilename, Resources.Properties.Resources.HelpTitle, "");
            LayoutManager.RegisterView(ExposureSelectionView);

            // A null property name signals that all properties changed, so bindings such as
            // IsPatientRegistered and IsSelectedOrderChangeable re-read their values.
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// A device in the Disabled state is always off. During FMX selection, the device must also
        /// be an IDeviceModelEx or IDeviceModelWithView with at least one viewset template.
        /// </summary>
        public bool ShouldBeEnabled(IDeviceModel deviceModel)
        {
            if (deviceModel.CurrentState.State == DeviceState.Disabled)
            {
                return false;
            }

            if (IsFmxDeviceSelection && !((deviceModel is IDeviceModelEx || deviceModel is IDeviceModelWithView) && ViewsetQueryService.GetViewsetTemplatesForDevice(deviceModel).Any()))
            {
                return false;
            }

            // Without a patient, only non-X-ray devices are enabled; with a patient, the selected
            // order decides. For example, an X-ray device with no patient registered yields false.
            return CurrentPatientModel == null ? !deviceModel.IsXRayDevice : SelectedOrder.CanBeUsedWith(deviceModel);
        }

        #endregion
    }
}
