/*
 * Represents a raster image derived from another one. It passes the scan summary, raster image and
 * context on to RasterImageContainer, and also keeps a link to the original raster image container
 * it came from.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    using MediaSummaryTypes = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
    internal class ComputedRasterImageContainer : RasterImageContainer, IComputedRasterImageContainer
    {
        public ComputedRasterImageContainer(
            MediaSummaryTypes.Types.ScanMediaSummary scanMediaSummary,
            MediaSummaryTypes.Types.RasterImageMediaSummary rasterImage,
            IOriginalRasterImageContainer originalRasterImage,
            ContainerContext containerContext) : base(scanMediaSummary, rasterImage, containerContext)
        {
            // The link is fixed at construction and cannot be replaced afterwards, unlike
            // Projections on the original side, which SetProjections fills in later.
            OriginalRasterImage = originalRasterImage;
        }

        public IOriginalRasterImageContainer OriginalRasterImage { get; private set; }
    }
}
