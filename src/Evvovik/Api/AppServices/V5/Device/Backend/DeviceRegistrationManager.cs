/*
 * Keeps in-memory lists of device registrations in three kinds, current, V3 and V4, filled from
 * the persistence gateway when the manager is built. Each change updates the list, then the
 * gateway, then sends a device-list-updated notification of the matching kind. V3 and V4 removals
 * also raise a list-changed event. The handlers for that event clear that list and reload it from
 * the gateway while holding its lock. The properties hand out copies, so callers can enumerate
 * them while the lists change.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Services;
using Evvovik.Api.AppServices.V3.Types.Device;
using Evvovik.Api.AppServices.V4.Types.Device;
using Evvovik.Api.AppServices.V5.Types.Device;
using Evvovik.Api.AppServicesTools.Eventing;

namespace Evvovik.Api.AppServices.V5.Device.Backend
{
    public class DeviceRegistrationManager
    {
        #region fields

        private readonly DevicePersistenceGateway _devicePersistenceGateway;
        private readonly INotificationSender _notificationSender;

        private readonly List<DeviceRegistrationDtoInternal> _devices = new List<DeviceRegistrationDtoInternal>();
        /// <summary>
        /// The V3 and V4 lists also serve as their own lock objects for every read and reload.
        /// </summary>
        private readonly List<V3DeviceRegistrationDtoInternal> _v3devices = new List<V3DeviceRegistrationDtoInternal>();
        private readonly List<V4DeviceRegistrationDtoInternal> _v4devices = new List<V4DeviceRegistrationDtoInternal>();

        #endregion

        #region constructor and event handling methods

        public DeviceRegistrationManager(DevicePersistenceGateway devicePersistenceGateway, INotificationSender notificationSender)
        {
            _devicePersistenceGateway = devicePersistenceGateway;
            _notificationSender = notificationSender;
            // These are static events, so the handlers also run when this instance's own RemoveV3
            // or RemoveV4 raises them.
            DeviceRelatedEvents.OnV3DeviceListChanged += OnV3DeviceListChanged;
            DeviceRelatedEvents.OnV4DeviceListChanged += OnV4DeviceListChanged;
            LoadDevices();
            LoadV3Devices();
            LoadV4Devices();
        }

        private void OnV3DeviceListChanged(object sender, System.EventArgs eventArgs)
        {
            lock (_v3devices)
            {
                // The load methods append with AddRange, so without this Clear each reload would
                // duplicate every entry; holding the lock keeps readers from seeing the list
                // half-rebuilt.
                _v3devices.Clear();
                LoadV3Devices();
            }
        }

        private void OnV4DeviceListChanged(object sender, System.EventArgs eventArgs)
        {
            lock (_v4devices)
            {
                _v4devices.Clear();
                LoadV4Devices();
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Returns a snapshot copy, so later registrations do not show up in an enumeration already
        /// handed out.
        /// </summary>
        public IEnumerable<DeviceRegistrationDtoInternal> Devices => _devices.ToList();
        public IEnumerable<V3DeviceRegistrationDtoInternal> V3Devices { get { lock (_v3devices) { return _v3devices.ToList(); } } }
        public IEnumerable<V4DeviceRegistrationDtoInternal> V4Devices { get { lock (_v4devices) { return _v4devices.ToList(); } } }

        #endregion

        #region public methods

        public void RegisterOrUpdate(DeviceRegistrationDtoInternal device)
        {
            // SingleOrDefault throws if two entries share a Uid, so the list must hold at most one
            // device per Uid.
            var existentDevice = _devices.SingleOrDefault(deviceRegistrationDtoInternal => deviceRegistrationDtoInternal.Uid == device.Uid);
            if (existentDevice != null)
            {
                _devices.Remove(existentDevice);
                // A zero-length image on an update means keep the stored one; an update with an
                // empty image still shows the old picture.
                if (device.DeviceImage.Length == 0)
                {
                    device.DeviceImage = existentDevice.DeviceImage;
                }
            }
            else if (device.DeviceImage.Length == 0)
            {
                // A new device sent without an image gets the icon embedded in this assembly
                // instead.
                device.DeviceImage = GetType().Assembly
                    .GetManifestResourceStream("Evvovik.Api.AppServices.V5.Device.Resources.Icon_NetworkDevice.png")
                    .ToArray();
            }

            _devices.Add(device);
            _devicePersistenceGateway.PersistDevice(device);

            _notificationSender.Inform(new Evvovik.Api.AppServices.V5.Types.Device.DeviceListUpdatedNotification());
        }

        /// <summary>
        /// Returns false and touches neither gateway nor notifications when no device has that Uid.
        /// </summary>
        public bool Remove(string deviceUId)
        {
            var device = _devices.SingleOrDefault(deviceRegistrationDtoInternal => deviceRegistrationDtoInternal.Uid == deviceUId);
            if (device == null)
            {
                return false;
            }

            _devices.Remove(device);
            _devicePersistenceGateway.Delete(device);
            _notificationSender.Inform(new Evvovik.Api.AppServices.V5.Types.Device.DeviceListUpdatedNotification());

            return true;
        }

        public bool RemoveV3(string deviceUId)
        {
            V3DeviceRegistrationDtoInternal device;
            lock (_v3devices)
            {
                device = _v3devices.SingleOrDefault(deviceRegistrationDtoInternal => deviceRegistrationDtoInternal.Uid == deviceUId);
                if (device == null)
                {
                    return false;
                }

                // The lock covers only the list change; the delete, event and notification run
                // after it is released.
                _v3devices.Remove(device);
            }
            // The delete must precede the event, because the event's handler reloads from the
            // gateway and would otherwise bring the removed device back.
            _devicePersistenceGateway.DeleteV3(device);
            DeviceRelatedEventRaiser.TriggerV3DeviceListChangedEvent();
            _notificationSender.Inform(new Evvovik.Api.AppServices.V3.Types.Device.DeviceListUpdatedNotification());

            return true;
        }

        public bool RemoveV4(string deviceUId)
        {
            V4DeviceRegistrationDtoInternal device;
            lock (_v4devices)
            {
                device = _v4devices.SingleOrDefault(deviceRegistrationDtoInternal => deviceRegistrationDtoInternal.Uid == deviceUId);
                if (device == null)
                {
                    return false;
                }

                _v4devices.Remove(device);
            }
            // Same order as RemoveV3: persist the delete, then raise the event that reloads, then
            // notify V4 clients.
            _devicePersistenceGateway.DeleteV4(device);
            DeviceRelatedEventRaiser.TriggerV4DeviceListChangedEvent();
            _notificationSender.Inform(new Evvovik.Api.AppServices.V4.Types.Device.DeviceListUpdatedNotification());

            return true;
        }

        #endregion

        #region private methods

        private void LoadDevices()
        {
            // Appends to the list, so it relies on the list being empty, as it is at construction.
            _devices.AddRange(_devicePersistenceGateway.LoadAll());
        }

        private void LoadV3Devices()
        {
            _v3devices.AddRange(_devicePersistenceGateway.LoadAllV3());
        }

        private void LoadV4Devices()
        {
            _v4devices.AddRange(_devicePersistenceGateway.LoadAllV4());
        }

        #endregion
    }
}
