/*
 * Exposes one CAD/CAM case summary and, unlike the other container contracts here, does not extend
 * IMediaSummaryContainer.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface ICadCamCaseCerecContainer
    {
        CadCamCaseMediaSummary CadCamCase { get; }
    }
}
