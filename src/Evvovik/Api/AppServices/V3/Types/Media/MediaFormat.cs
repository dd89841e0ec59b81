namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// The form in which a media is downloaded: its stored preview, an export as PNG, JPEG or
    /// TIFF, or a volume as raw data.
    /// </summary>
    public enum MediaFormat
    {
        Png,
        Jpg,
        Tif,
        PreviewImage,
        Vol
    }
}
