namespace Evvovik.Api.AppServices.V4.Types.Device
{
    /// <summary>
    /// The scan modes a V4 device supports: the order scan modes (OpenMouthScan, FullArch) it is
    /// told, and the common modes (fast, quality) it is listed with.
    /// </summary>
    public enum ScanMode
    {
        fast,
        quality,
        OpenMouthScan,
        FullArch
    }
}
