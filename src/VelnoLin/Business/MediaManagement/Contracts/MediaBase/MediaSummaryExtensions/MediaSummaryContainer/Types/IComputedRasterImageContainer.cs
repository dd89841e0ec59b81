/*
 * Raster image container linked to an original one, whose Projections list holds containers of
 * this type.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IComputedRasterImageContainer : IRasterImageContainer
    {
        IOriginalRasterImageContainer OriginalRasterImage { get; }
    }
}
