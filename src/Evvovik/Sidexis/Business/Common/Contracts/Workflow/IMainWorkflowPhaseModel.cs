namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Provides the currently active main workflow phase.
    /// </summary>
    public interface IMainWorkflowPhaseModel
    {
        /// <summary>
        /// Gets the active main workflow phase or null if none is active.
        /// </summary>
        MainWorkflowPhases? ActiveMainWorkflowPhase { get; }
    }

    /// <summary>
    /// A mainworkflowPhase encapsulates certain workflow states in a leveled manner e.g. enumerated list.
    /// This workflow phases spans a forward or back workflow across different the primary modules of sidexis: 
    /// * home step
    /// * examination
    /// * acquisition
    /// it is about defining a state property covering all steps of above mentioned modules. Watch following workflow guideline:
    /// 1. the workflow phase must not replace states of other workflow steps rather it's a summary of them on a higher level
    /// 2. do not transport any information. use these enumeration to report/signal current workflow state modelled by existing.
    /// 3. simply aggregate active state by existing injected workflow steps having one of the lower level phase enum values in their constructor args
    /// </summary>
    public enum MainWorkflowPhases
    {
        /// <summary>
        /// Values start at 1, so the default value 0 matches no phase.
        /// </summary>
        HOME_PHASE = 1,
        /// <summary>
        /// Nullable use elsewhere marks the case where no phase is active.
        /// </summary>
        PATIENTS_PHASE = 2,
        EXAMINATION_PHASE = 3,
        OUTPUT_PHASE = 4,
        /// <summary>
        /// The exposure phase is 5, after output, so the numbers do not follow the workflow order.
        /// </summary>
        EXPOSURE_PHASE = 5,
        PLAN_AND_TREAT_PHASE = 6
    }
}
