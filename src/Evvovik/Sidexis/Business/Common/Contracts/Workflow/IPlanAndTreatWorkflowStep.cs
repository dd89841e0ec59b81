using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step for the plan and treat workspace. Inject required information for PTW.
    /// If methods <see cref="CanPerform"/> open an PTW workflow the user will reach PTW view. This is caused
    /// by the workflow manager.
    /// This interface also implies the open/close state of the PTW state.
    /// </summary>
    public interface IPlanAndTreatWorkflowStep : IWorkflowStep
    {
        /// <summary>
        /// Path to the icon of the specific ptw workspace.
        /// </summary>
        Uri IconUri { get; }

        /// <summary>
        /// Title of specific ptw workspace.
        /// </summary>
        string Title { get; }
    }
}
