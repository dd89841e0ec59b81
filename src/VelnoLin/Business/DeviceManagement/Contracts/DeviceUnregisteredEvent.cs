using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Is sent when a device was unregistered from the device manager; the payload is the device.
    /// </summary>
    public class DeviceUnregisteredEvent : FenterixEvent<IDeviceModel>
    {
    }
}
