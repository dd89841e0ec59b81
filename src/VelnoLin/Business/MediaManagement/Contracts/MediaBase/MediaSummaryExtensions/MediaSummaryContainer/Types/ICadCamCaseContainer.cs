/*
 * Container contract that pairs one CAD/CAM case summary with the surface containers linked to it,
 * both exposed read-only.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface ICadCamCaseContainer : IMediaSummaryContainer
    {
        CadCamCaseMediaSummary CadCamCase { get; }

        IReadOnlyCollection<ISurfaceContainer> SurfaceLinks { get; }
    }
}
