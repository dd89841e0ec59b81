/*
 * Carries anatomic region names as an array for an update request.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class AnatomicRegionsUpdateInfo
    {
        public string[] AnatomicRegions { get; set; }
    }
}
