/*
 * Keeps the device manager's NetworkDeviceModel entries in step with the server's device list.
 * UpdateDevices fetches the server list and drops entries bound exclusively to another machine. It
 * then unregisters local models whose Uid the server no longer lists, registers models for new
 * Uids and updates those whose server timestamp changed. It runs once on a background task at
 * construction and again on every DeviceListUpdatedNotification, with a lock letting only one run
 * proceed at a time. The constructor also adds a devices category to a settings section, whose
 * view is rebuilt by a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.V3.Client;
using Evvovik.Api.AppServices.V3.Internal.ClientModule.Settings;
using Evvovik.Api.AppServices.V3.Internal.ClientModule.Properties;
using Evvovik.Api.AppServices.V3.Types.Device;

namespace Evvovik.Api.AppServices.V3.Internal.ClientModule
{
    internal class NetworkDeviceManager
    {
        private readonly ServiceFacade _serviceFacade;
        private readonly IDeviceManager _deviceManager;
        private readonly Func<string, NetworkDeviceModel> _networkDeviceModelFactory;
        private readonly ILogger _logger;
        /// <summary>
        /// Used only by UpdateDevices. It makes the startup task and notification callbacks take
        /// turns, so two syncs never register or unregister against the same snapshot at once.
        /// </summary>
        private readonly object _updateDevicesLock = new object();

        public NetworkDeviceManager(ServiceFacade serviceFacade, IDeviceManager deviceManager, INotificationClient notificationClient, ISettingsManager settingsManager, ILoggerService loggerService, Func<string, NetworkDeviceModel> networkDeviceModelFactory)
        {
            _serviceFacade = serviceFacade;
            _deviceManager = deviceManager;
            _networkDeviceModelFactory = networkDeviceModelFactory;
            _logger = loggerService.GetLogger(GetType());

            // Every server-side change to the device list triggers a full resync; the handler runs
            // UpdateDevices directly, which serializes with the startup sync.
            notificationClient.RegisterFor<DeviceListUpdatedNotification>(notification => UpdateDevices());

            // register network device settings
            var currentContainerView = new System.Windows.Controls.ContentControl();
            // Captured by the callback below and holds the last view it created, so that view can
            // be disposed before it is replaced; null until the callback first runs.
            Settings.NetworkDeviceSettingsView currentContent = null;

            // The third callback disposes any previous NetworkDeviceSettingsView and puts a fresh
            // one into the same ContentControl, which the first callback always returns.
            var deviceSettingCategory = new Content(() => currentContainerView, settings => { },
                settings =>
                {
                    if (currentContent != null)
                    {
                        currentContent.Dispose();
                    }

                    currentContent = new Settings.NetworkDeviceSettingsView(loggerService, deviceManager, serviceFacade, notificationClient);
                    currentContainerView.Content = currentContent;
                });

            settingsManager.GetSection("UiWorkspaceSelect_Exposure")
                .AddCategory("TODO: key", Resources.Label_Settings_Devices, 100, null, deviceSettingCategory, null);

            // The first sync runs on the thread pool, so the constructor, and with it OnStartUp,
            // does not wait on the server call; a notification that arrives meanwhile waits on the
            // lock.
            System.Threading.Tasks.Task.Run(() => UpdateDevices());
        }

        private void UpdateDevices()
        {
            lock (_updateDevicesLock)
            {
            try
            {
                // Filtering here, before both steps, makes a device bound to another machine count
                // as absent. If a local model exists for it, RemoveOldDevices unregisters it.
                var serverDevices = _serviceFacade.GetDevices()
                    .Where(IsValidRegisteredDeviceInfo)
                    .ToList();

                // This snapshot is taken before any change and is given to both steps. As a
                // result, models registered in this pass are never looked up or removed in it.
                var localNetDeviceModels = _deviceManager.ExistingDeviceModels.OfType<NetworkDeviceModel>().ToList();

                RemoveOldDevices(localNetDeviceModels, serverDevices);
                AddNewOrUpdateExistingDevices(localNetDeviceModels, serverDevices);
            }
            catch (Exception ex)
            {
                // Any exception from the fetch or either step is logged and swallowed. Changes
                // made before the failure stay, and the next notification runs a full sync again.
                _logger.Error("Could not refresh server device list", ex);
            }
            }


        }

        /// <summary>
        /// Example: a blank or whitespace bound name is valid on every machine. "ws01" matches a
        /// machine named "WS01", because the comparison ignores case. Any other name filters the
        /// entry out.
        /// </summary>
        private static bool IsValidRegisteredDeviceInfo(RegisteredDeviceInfo registeredDeviceInfo)
        {
            return string.IsNullOrWhiteSpace(registeredDeviceInfo.ExclusivelyBoundMachineName)
                || Environment.MachineName.Equals(registeredDeviceInfo.ExclusivelyBoundMachineName, StringComparison.InvariantCultureIgnoreCase);
        }

        private void AddNewOrUpdateExistingDevices(IReadOnlyCollection<NetworkDeviceModel> networkDeviceModels, IEnumerable<RegisteredDeviceInfo> serverDevices)
        {
            // Add new devices
            foreach (var serverDevice in serverDevices)
            {
                // SingleOrDefault throws if two local models share a Uid. The exception reaches
                // the catch in UpdateDevices, and the remaining server devices are not processed
                // in that run.
                var existingNetworkDeviceModel = networkDeviceModels.SingleOrDefault(networkDeviceModel => networkDeviceModel.Uid == serverDevice.Uid);

                if (existingNetworkDeviceModel == null)
                {
                    // The model is registered before Update fills it, so it is briefly in the
                    // device manager with no name and the Connecting state.
                    var newNetworkDeviceModel = _networkDeviceModelFactory(serverDevice.Uid);
                    _deviceManager.RegisterDevice(newNetworkDeviceModel);
                    UpdateDevice(newNetworkDeviceModel, serverDevice);
                    continue;
                }

                // Only equality is checked, so a server time that is older or newer than the
                // stored one both trigger an update.
                if (existingNetworkDeviceModel.LastServerUpdateTime == serverDevice.LastUpdateTime)
                    continue;

                UpdateDevice(existingNetworkDeviceModel, serverDevice);
            }
        }

        private void RemoveOldDevices(IEnumerable<NetworkDeviceModel> networkDeviceModels, IEnumerable<RegisteredDeviceInfo> serverDevices)
        {
            // Remove gone devices
            var removeOldDevices = networkDeviceModels.Where(networkDeviceModel => serverDevices.All(registeredDeviceInfo => registeredDeviceInfo.Uid != networkDeviceModel.Uid)).ToList();
            foreach (var removeOldDevice in removeOldDevices)
            {
                _deviceManager.UnregisterDevice(removeOldDevice);
            }
        }

        private static void UpdateDevice(NetworkDeviceModel networkDeviceModel, RegisteredDeviceInfo serverDevice)
        {
            networkDeviceModel.Update(serverDevice.DisplayName, serverDevice.CurrentDeviceState,
                serverDevice.AcquisitionViewUrl, serverDevice.SettingsViewUrl,
                serverDevice.DeviceStatusUrl, serverDevice.LastUpdateTime, serverDevice.IconUri,
                serverDevice.UseWholeSpaceForAcquisitionView, serverDevice.AcceptedTakeTypes);
        }
    }
}
