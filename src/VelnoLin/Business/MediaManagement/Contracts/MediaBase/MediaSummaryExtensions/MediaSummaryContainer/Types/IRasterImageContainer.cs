/*
 * Base for raster image containers: exposes the raster image summary and a TryGetScan lookup for
 * the scan summary that goes with it.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IRasterImageContainer : IMediaSummaryContainer
    {
        RasterImageMediaSummary RasterImage { get; }

        ScanMediaSummary TryGetScan();
    }
}
