/*
 * Keeps the set of registered devices in an in-memory list, filled from the persistence gateway
 * when constructed, and mirrors every change back to that gateway. Entries are matched by Uid with
 * SingleOrDefault, so the list is meant to hold at most one entry per Uid; RegisterOrUpdate keeps
 * this by removing the old entry before adding the new one. Each successful register, update or
 * removal persists the change and then sends a DeviceListUpdatedNotification.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Tools.Extensions.Services;
using Evvovik.Api.AppServices.V3.Types.Device;

namespace Evvovik.Api.AppServices.V3.Device.Backend
{
    internal class DeviceRegistrationManager
    {
        private readonly DevicePersistenceGateway _devicePersistenceGateway;
        private readonly INotificationSender _notificationSender;
        private readonly List<DeviceRegistrationDtoInternal> _devices = new List<DeviceRegistrationDtoInternal>();

        public DeviceRegistrationManager(DevicePersistenceGateway devicePersistenceGateway,
            INotificationSender notificationSender)
        {
            _devicePersistenceGateway = devicePersistenceGateway;
            _notificationSender = notificationSender;
            LoadDevices();
        }

        /// <summary>
        /// Returns a snapshot copy, so callers can enumerate it while devices are registered or
        /// removed.
        /// </summary>
        public IEnumerable<DeviceRegistrationDtoInternal> Devices => _devices.ToList();

        public void RegisterOrUpdate(DeviceRegistrationDtoInternal device)
        {
            var existingDevice = _devices.SingleOrDefault(deviceRegistrationDtoInternal =>
                deviceRegistrationDtoInternal.Uid == device.Uid);

            if (existingDevice != null)
            {
                // The old entry is dropped and the new object is appended at the end, so an update
                // moves the device to the end of the list.
                _devices.Remove(existingDevice);

                // Keep previous icon if not specified
                if (device.DeviceImage.Length == 0)
                {
                    device.DeviceImage = existingDevice.DeviceImage;
                }
            }
            else
            {
                // If the device uid is not registered yet, a default icon needs to be set
                if (device.DeviceImage.Length == 0)
                {
                    // A new device with no image gets the network device icon, read from this
                    // assembly's embedded resources.
                    device.DeviceImage = GetType().Assembly.GetManifestResourceStream("Evvovik.Api.AppServices.V3.Device.Resources.Icon_NetworkDevice.png").ToArray();
                }
            }

            _devices.Add(device);
            _devicePersistenceGateway.PersistDevice(device);

            _notificationSender.Inform(new DeviceListUpdatedNotification());
        }

        public void Remove(string deviceId)
        {
            var device = _devices.SingleOrDefault(deviceRegistrationDtoInternal =>
                deviceRegistrationDtoInternal.Uid == deviceId);

            // An unknown id is ignored, with nothing deleted or notified.
            if (device == null)
            {
                return;
            }

            _devices.Remove(device);
            _devicePersistenceGateway.Delete(device);

            _notificationSender.Inform(new DeviceListUpdatedNotification());
        }

        private void LoadDevices()
        {
            _devices.AddRange(_devicePersistenceGateway.LoadAll());
        }
    }
}
