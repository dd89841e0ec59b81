namespace Evvovik.Api.AppServices.V3.Types.Device
{
    /// <summary>
    /// The state a V3 device reports. Ready is first, so an unset state reads as ready. The V5
    /// service parses a stored V3 state by name and casts it to the common state, which goes by
    /// number.
    /// </summary>
    public enum DeviceState
    {
        Ready,
        NotReady,
        AbsolutelyNotReady,
        Connected,
        NotConnected,
        /// <summary>
        /// The device serves one machine only; ExclusivelyBoundMachineName names it.
        /// </summary>
        ExclusivelyBound
    }
}
