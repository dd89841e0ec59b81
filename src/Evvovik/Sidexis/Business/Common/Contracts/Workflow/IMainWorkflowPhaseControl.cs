using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Raises the refreshed phase after it has been recomputed.
    /// </summary>
    public interface IMainWorkflowPhaseControl
    {
        /// <summary>
        /// Fires an event after the active phase has been computed/
        /// </summary>
        event Action<MainWorkflowPhases> ActiveMainWorkflowPhaseRefreshed;
    }
}
