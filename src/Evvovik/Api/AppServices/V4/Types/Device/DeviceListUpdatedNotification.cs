namespace Evvovik.Api.AppServices.V4.Types.Device
{
    /// <summary>
    /// Carries no data; its arrival tells V4 clients that the device list changed.
    /// </summary>
    public class DeviceListUpdatedNotification
    {
    }
}
