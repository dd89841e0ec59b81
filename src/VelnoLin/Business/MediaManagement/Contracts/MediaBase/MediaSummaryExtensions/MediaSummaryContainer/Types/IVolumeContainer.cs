/*
 * Container joining an X-ray 3D scan summary, its volume summary and the projection containers
 * linked to the volume. Each projection's ParentLink refers back to a volume container.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IVolumeContainer : IMediaSummaryContainer
    {
        XRay3DScanMediaSummary Scan { get; }

        VolumeMediaSummary Volume { get; }

        IReadOnlyCollection<IProjectionContainer> VolumeProjectionLinks { get; }
    }
}
