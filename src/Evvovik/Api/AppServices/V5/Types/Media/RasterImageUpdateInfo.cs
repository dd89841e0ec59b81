/*
 * Holds an optional new rotation and an optional anatomic region update.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class RasterImageUpdateInfo
    {
        public double? Rotation { get; set; }

        public AnatomicRegionsUpdateInfo AnatomicRegions { get; set; }
    }
}
