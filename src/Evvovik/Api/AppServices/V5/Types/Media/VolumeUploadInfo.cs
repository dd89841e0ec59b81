/*
 * Carries a single URL string for uploading a volume.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class VolumeUploadInfo
    {
        public string UploadUrl { get; set; }
    }
}
