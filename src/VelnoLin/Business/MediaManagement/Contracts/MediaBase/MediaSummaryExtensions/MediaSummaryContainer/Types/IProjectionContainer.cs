/*
 * Raster image container whose ParentLink points to a volume container, which in turn lists its
 * projections in VolumeProjectionLinks.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IProjectionContainer : IRasterImageContainer
    {
        IVolumeContainer ParentLink { get; }
    }
}
