namespace Evvovik.Api.AppServices.V4.Types.Device
{
    /// <summary>
    /// The scan modes a V4 device supports, as V5 and the common types name them.
    /// </summary>
    public enum ScanMode
    {
        Standard,
        Oem
    }
}
