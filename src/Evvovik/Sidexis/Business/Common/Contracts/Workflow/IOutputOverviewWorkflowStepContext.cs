using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step to show the output view
    /// </summary>
    public interface IOutputOverviewWorkflowStepContext
    {
        /// <summary>
        /// Show the output screen.
        /// </summary>
        void ShowOutputOverview();

        /// <summary>
        /// Check if the output overview screen can be shown.
        /// </summary>
        /// <returns>True: The Output overview can be performed; False: The Output overview can not be performed.</returns>
        bool CanShowOutputOverview { get; }

        /// <summary>
        /// Ends the output by taking a snapshot of the current media which can be used in the comparison workspace
        /// </summary>
        void EndOutput();
    }
}
