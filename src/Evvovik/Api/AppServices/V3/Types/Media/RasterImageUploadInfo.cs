namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Address to upload image data to.
    /// </summary>
    public class RasterImageUploadInfo
    {
        public string UploadUrl { get; set; }
    }
}
