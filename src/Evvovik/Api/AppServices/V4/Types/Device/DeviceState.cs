namespace Evvovik.Api.AppServices.V4.Types.Device
{
    /// <summary>
    /// Names and order as the common device state: the V5 service parses a stored V4 state by
    /// name and casts it to the common state by number.
    /// </summary>
    public enum DeviceState
    {
        available,
        error,
        inProgress,
        rescue,
        unavailable
    }
}
