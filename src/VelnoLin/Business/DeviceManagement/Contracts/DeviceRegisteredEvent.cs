using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Is sent when a device was registered with the device manager; the payload is the device.
    /// </summary>
    public class DeviceRegisteredEvent : FenterixEvent<IDeviceModel>
    {
    }
}
