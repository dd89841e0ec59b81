/*
 * Raster image container that lists its computed image containers, each of which links back
 * through OriginalRasterImage.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IOriginalRasterImageContainer : IRasterImageContainer
    {
        IReadOnlyCollection<IComputedRasterImageContainer> Projections { get; }
    }
}
