namespace Evvovik.Api.AppServices.CommonTypes
{
    /// <summary>
    /// The ScanMode allows a device with multiple indiviual sensors (like linear sensors which scan vertically) to distinguish between different modes of operation.
    /// This allows the device to be represented properly in SIDEXIS
    /// </summary>
    public enum ScanMode
    {
        /// <summary>
        /// Standard is the zero value, so an unset scan mode reads as Standard.
        /// </summary>
        Standard,
        Oem
    }
}
