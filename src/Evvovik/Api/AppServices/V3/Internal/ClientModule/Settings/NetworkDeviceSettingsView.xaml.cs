/*
 * Lists the network devices known to the device manager as bindable view models. Each view model
 * offers commands to open that device's settings page and to unregister the device. The list is
 * built at construction and rebuilt whenever a device-list-updated notification arrives. Opening a
 * settings page swaps the control's content for a browser view. Dispose releases that browser and
 * the notification subscription.
 */
namespace Evvovik.Api.AppServices.V3.Internal.ClientModule.Settings
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;
    using VelnoLin.Business.DeviceManagement.Contracts;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using Evvovik.Api.AppServices.V3.Client;
    using Evvovik.Api.AppServices.V3.Types.Device;
    using VelnoLin.Api.NotificationService.V1;
    using VelnoLin.Presentation.Common.Commands;
    using Evvovik.Api.AppServices.V3.Internal.ClientModule.WebView;

    /// <summary>
    /// Interaction logic for NetworkDeviceSettingsView.xaml
    /// </summary>
    public partial class NetworkDeviceSettingsView : UserControl, IDisposable
    {
        private readonly IDeviceManager _deviceManager;
        private readonly ServiceFacade _serviceFacade;
        private readonly IDisposable _notificationLease;
        private WebBrowserController _currentHtmlController;
        private ILoggerService _loggerService;

        public NetworkDeviceSettingsView(
            ILoggerService loggerService,
            IDeviceManager deviceManager,
            ServiceFacade serviceFacade,
            INotificationClient notificationClient)
        {
            _deviceManager = deviceManager;
            _serviceFacade = serviceFacade;
            _loggerService = loggerService;
            // BeginInvoke queues the refresh on this control's dispatcher, so the bound collection
            // is changed on the UI thread whatever thread raised the notification. The lease is
            // kept so that Dispose can end the subscription.
            _notificationLease =
                notificationClient.RegisterFor<DeviceListUpdatedNotification>(_ => Dispatcher.BeginInvoke((Action)RefreshDeviceList));

            // The collection must exist before the first refresh, which clears and fills it.
            Devices = new ObservableCollection<SettingsDeviceViewModel>();
            RefreshDeviceList();

            InitializeComponent();
        }

        public ObservableCollection<SettingsDeviceViewModel> Devices { get; private set; }

        private void RefreshDeviceList()
        {
            // Only NetworkDeviceModel instances are kept. The list is materialized before Clear,
            // so the collection is emptied and refilled in one pass. Each remove callback captures
            // its own device.
            var existingDeviceModels = _deviceManager.ExistingDeviceModels
                .OfType<NetworkDeviceModel>()
                .Select(networkDeviceModel => new SettingsDeviceViewModel(
                    networkDeviceModel,
                    ShowUrl,
                    () => RemoveDevice(networkDeviceModel)))
                .ToList();

            Devices.Clear();
            Devices.AddRange(existingDeviceModels);
        }

        private void RemoveDevice(NetworkDeviceModel networkDeviceModel)
        {
            // The list is not changed here. It changes only when a device-list notification
            // triggers RefreshDeviceList.
            _serviceFacade.UnregisterDevice(networkDeviceModel.Uid);
        }

        private void ShowUrl(Uri uri)
        {
            // This releases any earlier browser controller. It also disposes the notification
            // lease, so device-list refreshes stop once a settings page has been shown.
            Dispose();

            _currentHtmlController = new WebBrowserController(_loggerService);
            _currentHtmlController.NavigateTo(uri.ToString());
            // Replacing Content takes the device list off screen and shows the browser in its
            // place.
            Content = _currentHtmlController.View;
        }

        public void Dispose()
        {
            _currentHtmlController?.Dispose();
            _notificationLease.Dispose();
        }
    }

    /// <summary>
    /// Wraps one network device for binding. It exposes the device's name and preview image, plus
    /// two commands built from callbacks supplied by the view.
    /// </summary>
    public class SettingsDeviceViewModel
    {
        private readonly NetworkDeviceModel _networkDevice;

        internal SettingsDeviceViewModel(NetworkDeviceModel networkDevice, Action<Uri> showUrl, Action removeDevice)
        {
            _networkDevice = networkDevice;
            ShowSettingsViewCommand = BuildShowUrlUICommand(networkDevice, showUrl);
            RemoveDeviceCommand = new FenterixUICommand(removeDevice);
        }

        private static FenterixUICommand BuildShowUrlUICommand(NetworkDeviceModel networkDevice, Action<Uri> showUrl)
        {
            // The command can execute only while the device has a SettingsViewUrl. A null showUrl
            // makes executing it do nothing.
            return new FenterixUICommand(() => showUrl?.Invoke(networkDevice.SettingsViewUrl), () => networkDevice.SettingsViewUrl != null);
        }

        public string DisplayName => _networkDevice.Name;

        public ICommand ShowSettingsViewCommand { get; private set; }

        public ICommand RemoveDeviceCommand { get; private set; }

        public Uri Icon => _networkDevice.PreviewImage;
    }
}
