using System.Collections.Generic;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.DeviceManagement
{
    /// <summary>
    /// Keeps the registered devices and tells of each new one by a <see cref="DeviceRegisteredEvent"/>.
    /// A device that is registered twice is listed once.
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly List<IDeviceModel> _deviceModels = new List<IDeviceModel>();
        private readonly object _lock = new object();

        public DeviceManager(IFenterixEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            ExistingDeviceModels = _deviceModels.AsReadOnly();
        }

        /// <summary>
        /// Gets a live read-only view of the list, so a view over it sees the devices that register later.
        /// </summary>
        public IEnumerable<IDeviceModel> ExistingDeviceModels { get; }

        public void RegisterDevice(IDeviceModel deviceModel)
        {
            Assertion.NotNull(deviceModel, () => deviceModel);

            lock (_lock)
            {
                if (_deviceModels.Contains(deviceModel))
                {
                    return;
                }

                _deviceModels.Add(deviceModel);
            }

            _eventAggregator.GetEvent<DeviceRegisteredEvent>().Publish(deviceModel);
        }

        public void UnregisterDevice(IDeviceModel deviceModel)
        {
            lock (_lock)
            {
                if (!_deviceModels.Remove(deviceModel))
                {
                    return;
                }
            }

            _eventAggregator.GetEvent<DeviceUnregisteredEvent>().Publish(deviceModel);
        }
    }
}
