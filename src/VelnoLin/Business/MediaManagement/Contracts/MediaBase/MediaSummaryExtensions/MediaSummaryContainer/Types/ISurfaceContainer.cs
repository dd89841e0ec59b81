/*
 * Container pairing a mesh summary with a texture sequence summary. CAD/CAM case containers refer
 * to surfaces through this type.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface ISurfaceContainer : IMediaSummaryContainer
    {
        MeshMediaSummary Mesh { get; }

        TextureSequenceMediaSummary TextureSequence { get; }
    }
}
