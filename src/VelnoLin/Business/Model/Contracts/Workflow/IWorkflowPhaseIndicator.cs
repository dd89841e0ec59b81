namespace VelnoLin.Business.Model.Contracts.Workflow
{
    /// <summary>
    /// Only a setter that was registered through RegisterAsWorkflowSetter should be expected to
    /// change the phase. The boolean results report whether a call was accepted.
    /// </summary>
    public interface IWorkflowPhaseIndicator
    {
        /// <summary>
        /// Sets the ActiveWorkflowPhase
        /// </summary>
        /// <param name="setterInstance">The <see cref="IWorkflowPhaseSetter"/> instance which requests to change the actual phase immediatly.</param>
        /// <param name="newWorkflowPhase">The <see cref="MainWorkflowPhases"/> to set as active phase</param>
        /// <returns></returns>
        bool SetActiveWorkflowPhase(IWorkflowPhaseSetter setterInstance, MainWorkflowPhases newWorkflowPhase);

        /// <summary>
        /// Returns the current ActiveWorkflowPhase. Returns -1 when there is no WorkflowPhase set.
        /// </summary>
        /// <returns></returns>
        MainWorkflowPhases GetActiveWorkflowPhase();

        /// <summary>
        /// Registers the given wenn in the workflow manager to be a setter for a workflow phase.
        /// </summary>
        /// <param name="workflowSetter">the <see cref="IWorkflowPhaseSetter"/> to register.</param>
        /// <returns></returns>
        bool RegisterAsWorkflowSetter(IWorkflowPhaseSetter workflowSetter);
    }
}
