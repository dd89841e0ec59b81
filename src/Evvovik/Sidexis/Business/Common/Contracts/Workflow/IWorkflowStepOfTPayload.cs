namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Base step that defines a three phase lifecycle for a workflow step <see cref="IWorkflowStep{TPayload}"/> e.g. to invoke
    /// a view the workflow step has to be fed with data. this interface defines the following methods to evaluate the workflow step:
    /// <see cref="IWorkflowStep{TPayload}.CanPerform(TPayload)"/>-<see cref="IWorkflowStep.Perform()"/>-<see cref="IWorkflowStep.OnTerminated"/>.
    /// </summary>
    /// <typeparam name="TPayload">Type of payload to evaluate workflow step.</typeparam>
    public interface IWorkflowStep<in TPayload> : IWorkflowStep
    {
        /// <summary>
        /// Returns a value indicating whether a workflow step can be executed with a certain payload input or not.
        /// </summary>
        /// <param name="input">Call parameter providing task execution required workflow arguments.</param>
        /// <returns>True if the action can be performed otherwise false.</returns>
        bool CanPerform(TPayload input);

        /// <summary>
        /// Performs the workflow action with corresponding payload input argument.
        /// </summary>
        /// <param name="input">Workflow step execution argument object.</param>
        void Perform(TPayload input);
    }
}
