using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>
    /// One medium selected for opening, by its summary.
    /// </summary>
    public class SelectedMediaModel : ISelectedMediaModel
    {
        public SelectedMediaModel(IMediaSummaryContainer mediaSummary)
        {
            MediaSummary = mediaSummary;
        }

        public IMediaSummaryContainer MediaSummary { get; }
    }
}
