/*
 * Holds a raster image projected from a volume summary, passing null as the scan summary to
 * RasterImageContainer. The volume summary is kept for matching in WasCreatedFrom. The link to the
 * volume's container stays null until SetParentLink assigns it.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    using MediaSummaryTypes = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
    internal class ProjectionContainer : RasterImageContainer, IProjectionContainer
    {
        private readonly MediaSummaryTypes.Types.VolumeMediaSummary _parentSummary;

        public ProjectionContainer(MediaSummaryTypes.Types.VolumeMediaSummary parentSummary,
            MediaSummaryTypes.Types.RasterImageMediaSummary rasterImage,
            ContainerContext containerContext) : base(null, rasterImage,
            containerContext)
        {
            _parentSummary = parentSummary;
        }

        public IVolumeContainer ParentLink { get; private set; }

        internal void SetParentLink(IVolumeContainer parentLink)
        {
            ParentLink = parentLink;
        }

        internal bool WasCreatedFrom(MediaSummaryTypes.Types.VolumeMediaSummary volume)
        {
            // Compares with ==, which is reference equality unless the type overloads that
            // operator. A null volume matches only when the stored parent summary is also null.
            return _parentSummary == volume;
        }
    }
}
