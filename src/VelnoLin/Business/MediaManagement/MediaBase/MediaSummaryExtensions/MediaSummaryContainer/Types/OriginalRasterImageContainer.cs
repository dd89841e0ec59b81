/*
 * Represents an original raster image from which computed images may be projected. It starts with
 * an empty Projections list, which SetProjections later replaces.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    using MediaSummaryTypes = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
    internal class OriginalRasterImageContainer : RasterImageContainer, IOriginalRasterImageContainer
    {
        public OriginalRasterImageContainer(MediaSummaryTypes.Types.ScanMediaSummary scanMediaSummary, MediaSummaryTypes.Types.RasterImageMediaSummary rasterImage, ContainerContext containerContext) : base(scanMediaSummary, rasterImage, containerContext)
        {
            Projections = new List<IComputedRasterImageContainer>();
        }

        public IReadOnlyCollection<IComputedRasterImageContainer> Projections { get; private set; }

        internal void SetProjections(IEnumerable<IComputedRasterImageContainer> projections)
        {
            // Copies the sequence into a new list, so later changes to the source do not show
            // here. A null argument makes ToList throw ArgumentNullException.
            Projections = projections.ToList();
        }
    }
}
