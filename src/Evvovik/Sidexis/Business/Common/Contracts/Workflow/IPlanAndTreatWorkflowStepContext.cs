using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step to process volume substances i.e. in terms of imaging processing and planing, bone segmentation.
    /// </summary>
    public interface IPlanAndTreatWorkflowStepContext
    {
        /// <summary>
        /// Start haptic planning workflow.
        /// </summary>
        /// <param name="volume">Volume on which the planning should be performed.</param>
        void StartPlanning(IVolumeModel volume);
    }
}
