/*
 * Keeps the device manager's network device models in step with the device list served by the V5
 * device registration endpoint. A refresh fetches the list over HTTP with basic authentication and
 * drops entries bound exclusively to other machines. It then unregisters models the server no
 * longer lists, creates or updates the rest, and raises an event carrying the settings of models
 * flagged for settings. Refreshes run once on a worker thread at construction, then on each
 * device-list notification or request event, and one static lock keeps them from overlapping.
 * Dispose unsubscribes from the request event and releases the notification registrations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.JsonConverters;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.CommonTypes;
using Evvovik.Api.AppServices.V5.Types.Device;
using Evvovik.Api.AppServicesTools.Eventing;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;
using AuthModel = Evvovik.Sidexis.Business.Common.Contracts.Configuration.SidexisAssetConfiguration.SidexisAssetConfiguration;
using RegisteredDeviceInfo = Evvovik.Api.AppServices.V5.Types.Device.RegisteredDeviceInfo;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule
{
    internal sealed class NetworkDeviceManager : IDisposable
    {
        private const string SETTINGS_CATEGORY = "NetworkDeviceManagerCategory";

        /// <summary>
        /// Static, so refreshes from every instance of this class run one at a time, not just those
        /// of a single instance.
        /// </summary>
        private static readonly object _deviceListUpdateLock = new object();

        private readonly string APPSERVICE_V5_BASE_URL = string.Empty;
        private readonly ContentControl _viewPresenter;
        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Creates a model for a device Uid; used only when the server lists a Uid that has no
        /// existing model.
        /// </summary>
        private readonly Func<string, NetworkDeviceModel> _networkDeviceModelFactory;
        private readonly ILogger _logger;
        private readonly IKeyboardCommandDispatcher _keyboardCommandDispatcher;
        /// <summary>
        /// Disposable registrations from the notification receiver, popped and disposed last-in
        /// first-out on dispose.
        /// </summary>
        private readonly Stack<IDisposable> _notificationReferences;

        private bool _isDisposed;

        public NetworkDeviceManager(IDeviceManager deviceManager, INotificationReceiver notificationReceiver, ISettingsManager settingsManager, ILoggerService loggerService, IKeyboardCommandDispatcher keyboardCommandDispatcher, Func<string, NetworkDeviceModel> networkDeviceModelFactory, IFenterixEventAggregator eventAggregator)
        {
            var config = ServiceConsumerConfiguration.GetInstance();
            APPSERVICE_V5_BASE_URL = $"{config.SecuredAppServicesHttpTransport}://{config.Server}:{config.SecuredAppServicesPort}/{config.AppServicesUrlRoot}/V5";

            _deviceManager = deviceManager;
            _networkDeviceModelFactory = networkDeviceModelFactory;
            _keyboardCommandDispatcher = keyboardCommandDispatcher;
            _logger = loggerService.GetLogger(GetType());

            _notificationReferences = RegisterAtNotificationsAndEvents(notificationReceiver);

            // Runs the first refresh on the thread pool, so construction does not wait for the
            // HTTP call and the models may still be missing when the constructor returns; failures
            // are logged inside UpdateDevices.
            System.Threading.Tasks.Task.Run(() => UpdateDevices());

            DeviceRelatedEvents.OnRequestAvailableNetworkDevices += OnRequestAvailableNetworkDevices;
        }

        private void OnRequestAvailableNetworkDevices(object sender, EventArgs eventArgs)
        {
            UpdateDevices();
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="NetworkDeviceManager"/> is reclaimed by garbage collection.
        /// </summary>
        ~NetworkDeviceManager()
        {
            // This path skips the static event unsubscription done in Dispose() but still releases
            // the notification registrations.
            Dispose(false);
        }

        public void Dispose()
        {
            DeviceRelatedEvents.OnRequestAvailableNetworkDevices -= OnRequestAvailableNetworkDevices;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Example: a null or empty binding list makes the device visible everywhere; a list
        /// holding "WS-07" makes it visible only on a machine named ws-07, in any letter case.
        /// </summary>
        private static bool IsDeviceVisibleOnThisMachine(RegisteredDeviceInfo registeredDeviceInfo)
        {
            if (registeredDeviceInfo.ExclusivelyBoundMachineNames == null)
            {
                return true;
            }

            return !registeredDeviceInfo.ExclusivelyBoundMachineNames.Any() ||
                   registeredDeviceInfo.ExclusivelyBoundMachineNames.Any(MatchesCurrentMachineName);
        }

        private static bool MatchesCurrentMachineName(string exclusivelyBoundMachineName)
        {
            return string.Equals(exclusivelyBoundMachineName, System.Environment.MachineName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Copies every server field onto the model; scan modes are converted one by one with
        /// ToFenterix, and a null scan-mode list stays null rather than becoming empty.
        /// </summary>
        private static void UpdateDevice(NetworkDeviceModel networkDeviceModel, RegisteredDeviceInfo serverDevice)
        {
            networkDeviceModel.Update(
                serverDevice.DisplayName,
                serverDevice.CurrentDeviceState,
                serverDevice.AcquisitionViewUrl,
                serverDevice.SettingsViewUrl,
                serverDevice.DeviceStatusUrl,
                serverDevice.LastUpdateTime,
                serverDevice.IconUri,
                serverDevice.UseWholeSpaceForAcquisitionView,
                serverDevice.AcceptedTakeTypes,
                serverDevice.Location,
                serverDevice.SupportedScanModes?.Select(scanMode => scanMode.ToFenterix()).ToArray(),
                serverDevice.ShowInSettings
            );
        }

        private void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                DeregisterFromNotificationsAndEvents();
                _isDisposed = true;
            }
        }

        private Stack<IDisposable> RegisterAtNotificationsAndEvents(INotificationReceiver notificationReceiver)
        {
            var notificationReferences = new Stack<IDisposable>();
            notificationReferences.Push(notificationReceiver.RegisterFor<DeviceListUpdatedNotification>(OnDeviceListUpdatedNotification));
            return notificationReferences;
        }

        private void OnDeviceListUpdatedNotification(DeviceListUpdatedNotification notification)
        {
            UpdateDevices();
        }

        private void DeregisterFromNotificationsAndEvents()
        {
            // The loop empties the stack, so a later call finds nothing left to dispose.
            while (_notificationReferences.Any())
            {
                _notificationReferences.Pop().Dispose();
            }
        }

        private void UpdateDevices()
        {
            try
            {
                // Fetch and sync both sit inside the lock, so the start-up task, notifications and
                // request events cannot interleave their remove and add steps.
                lock (_deviceListUpdateLock)
                {
                    // GetServerDevices throws on any failure; the catch below then logs it and the
                    // existing models stay as they are, because removal only runs after a
                    // successful fetch.
                    var devices = GetServerDevices()
                        .Where(IsDeviceVisibleOnThisMachine)
                        .ToList();
                    // Snapshot taken before any change; both steps below compare against this
                    // list, not against models registered during this pass.
                    var networkDeviceModels = _deviceManager.ExistingDeviceModels.OfType<NetworkDeviceModel>().ToList();
                    // Example: models {A, B} and server {B, C}: A is unregistered, C is created
                    // and registered, and B is updated only if its timestamp differs.
                    RemoveOldDevices(networkDeviceModels, devices);
                    AddNewOrUpdateExistingDevices(networkDeviceModels, devices);

                    // This list is read from the device manager after the sync, so models added in
                    // this pass are included and removed ones are not.
                    var networkDeviceSettings = _deviceManager.ExistingDeviceModels.OfType<NetworkDeviceModel>().Where(ndm => ndm.ShowInSettings).Select(ndm => ndm.ExtractSettingsInformation()).ToList();

                    DeviceRelatedEventRaiser.TriggerNetworkDeviceListChangedEvent(new KeyValuePair<int, IEnumerable<NetworkDeviceSettings>>(5, networkDeviceSettings));

                    _logger.Debug($"Found {networkDeviceSettings?.Count() ?? -1} V5 devices...");
                }
            }
            catch (Exception exception)
            {
                _logger.Error("Could not refresh server device list", exception);
            }
        }

        /// <summary>
        /// Performs HTTP device retrieval on the device registration endpoint.
        /// </summary>
        /// <returns>List of RegisteredDeviceInfos, or an empty list if no device was found. Throws if an error occurred.</returns>
        private List<RegisteredDeviceInfo> GetServerDevices()
        {
            // A new client on each call; basic authentication uses the configured asset user id
            // and access token.
            var client = new RestSharp.RestClient(new Uri(APPSERVICE_V5_BASE_URL + "/deviceRegistration"))
            {
                Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(AuthModel.UserId, AuthModel.AccessToken),
            };
            client.ClearHandlers();

            var serializer = new RestSharp.Serialization.Json.JsonDeserializer();

            // Only this JSON handler stays registered; the body itself is parsed below from the
            // raw content.
            client.AddHandler("application/json", serializer);

            var request = new RestSharp.RestRequest(string.Empty, RestSharp.Method.GET)
            {
                RequestFormat = RestSharp.DataFormat.Json
            };

            var response = client.Execute(request);

            // Completed means an HTTP response arrived, whatever its status code, and the body
            // must still yield a list or this throws; transport failures, timeouts and aborts fall
            // through to the throw at the end.
            if (response.ResponseStatus == RestSharp.ResponseStatus.Completed)
            {
                var devices = response.Content.TryJsonToInstance<List<RegisteredDeviceInfo>>();
                if (devices != null)
                {
                    return devices;
                }

                _logger.Warn($"API call to retrieve devices returned with response status {response.ResponseStatus} but contained data in an unexpected format");
                throw new InvalidOperationException("Device list response contained data in an unexpected format");
            }
            
            _logger.Warn($"API call to retrieve devices returned with response status {response.ResponseStatus} and error message {response.ErrorMessage}");
            throw new InvalidOperationException($"Device list request failed with response status {response.ResponseStatus}");
        }

        private void AddNewOrUpdateExistingDevices(IReadOnlyCollection<NetworkDeviceModel> networkDeviceModels, IEnumerable<RegisteredDeviceInfo> serverDevices)
        {
            foreach (var serverDevice in serverDevices)
            {
                // SingleOrDefault throws when two models share the Uid; that ends the pass and is
                // logged by UpdateDevices.
                var matchingNetworkDeviceModel = networkDeviceModels.SingleOrDefault(networkDeviceModel => networkDeviceModel.Uid == serverDevice.Uid);

                if (matchingNetworkDeviceModel == null)
                {
                    var newDevice = _networkDeviceModelFactory(serverDevice.Uid);
                    newDevice.SetShowInSettings(serverDevice.ShowInSettings);

                    UpdateDevice(newDevice, serverDevice);
                    // Registered only after its fields are filled, so the device manager does not
                    // receive a blank model.
                    _deviceManager.RegisterDevice(newDevice);
                }
                else if (matchingNetworkDeviceModel.LastServerUpdateTime != serverDevice.LastUpdateTime)
                {
                    // An unchanged server LastUpdateTime leaves the existing model as it is.
                    UpdateDevice(matchingNetworkDeviceModel, serverDevice);
                }
            }
        }

        private void RemoveOldDevices(IEnumerable<NetworkDeviceModel> networkDeviceModels, IEnumerable<RegisteredDeviceInfo> serverDevices)
        {
            // A model goes when no server entry shares its Uid, and with an empty server list
            // every network model goes; ToList completes the filter before any model is
            // unregistered.
            foreach (var networkDeviceModel in networkDeviceModels
                .Where(networkDeviceModel => serverDevices.All(registeredDeviceInfo => registeredDeviceInfo.Uid != networkDeviceModel.Uid))
                .ToList())
            {
                _deviceManager.UnregisterDevice(networkDeviceModel);
            }
        }
    }
}
