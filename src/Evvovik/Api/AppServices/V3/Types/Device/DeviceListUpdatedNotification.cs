namespace Evvovik.Api.AppServices.V3.Types.Device
{
    /// <summary>
    /// Carries no data; its arrival alone is the signal that the device list changed.
    /// </summary>
    public class DeviceListUpdatedNotification
    {
    }
}
