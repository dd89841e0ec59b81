/*
 * Selection entry exposing the chosen media's summary container to the open-media adapter.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Presentation.Controls.Contracts.OpenMedia
{
    public interface ISelectedMediaModel
    {
        IMediaSummaryContainer MediaSummary { get; }
    }
}
