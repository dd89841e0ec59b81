using System.Collections.Generic;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Keeps the devices of this station that the modules register for the session.
    /// </summary>
    public interface IDeviceManager
    {
        /// <summary>
        /// Gets the registered devices in the order of their registration.
        /// </summary>
        IEnumerable<IDeviceModel> ExistingDeviceModels { get; }

        void RegisterDevice(IDeviceModel deviceModel);

        void UnregisterDevice(IDeviceModel deviceModel);
    }
}
