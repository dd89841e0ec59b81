namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Base step that defines a three phase lifecycle for a workflow step <see cref="IWorkflowStep"/> e.g. to invoke
    /// a view the workflow step the evaluation of the workflow step (write state) i.e.
    /// <see cref="CanPerform"/>-<see cref="Perform"/>-<see cref="OnTerminated"/>.
    /// </summary>
    public interface IWorkflowStep
    {
        /// <summary>
        /// Returns if the called step can terminate or not by checking all objects that have implemented the corresponding 
        /// interfaces to the concret step que all registered termination interruptors.
        /// <see cref="IWorkflowStepTerminationInterruptor{T}"/>.
        /// <returns>True if the step can terminate otherwise false.</returns>
        /// </summary>
        bool CanTerminate();

        /// <summary>
        /// Returns if the called step can perform or not.
        /// </summary>
        /// <returns>True if the step can perform by satisfying the conditions if not false.</returns>
        bool CanPerform();

        /// <summary>
        /// Performs an workflow step.
        /// </summary>
        void Perform();

        /// <summary>
        /// Workflow step termination callback.
        /// </summary>
        void OnTerminated();
    }
}
