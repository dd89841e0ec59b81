/*
 * An empty class with no members, so an instance holds no data beyond its type.
 */
namespace Evvovik.Api.AppServices.V5.Types.Device
{
    public class DeviceListUpdatedNotification
    {
    }
}
