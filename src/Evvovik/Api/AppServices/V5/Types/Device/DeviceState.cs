/*
 * Five states with lower-case names; available is 0, so an unset value reads as available.
 */
namespace Evvovik.Api.AppServices.V5.Types.Device
{
    public enum DeviceState
    {
        available,
        error,
        inProgress,
        rescue,
        unavailable
    }
}
