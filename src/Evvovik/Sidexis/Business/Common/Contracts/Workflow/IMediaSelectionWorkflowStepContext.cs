using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step to show the media selection view
    /// </summary>
    public interface IMediaSelectionWorkflowStepContext
    {
        /// <summary>
        /// Show the media selection screen.
        /// </summary>
        void ShowMediaSelection();

        /// <summary>
        /// Check if the media selection screen can be shown.
        /// </summary>
        /// <returns>True: The media selection can be performed; False: The media selection can not be shown</returns>
        bool CanShowMediaSelection { get; }

        /// <summary>
        /// Gets the selected media.
        /// </summary>
        /// <remarks>Use <see cref="IMediaBaseModel"/> since the media summary container <see cref="MediaSummaryContainer.Types.IMediaSummaryContainer"/> has state API.</remarks>
        IEnumerable<IMediaSummaryContainer> SelectedMedia { get; }
    }
}
