/*
 * Container holding one generic scan summary, exposed as ViewsetMedia, with no typed links of its
 * own.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IViewsetContainer : IMediaSummaryContainer
    {
        GenericScanMediaSummary ViewsetMedia { get; }
    }
}
