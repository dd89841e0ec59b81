using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Provides a facility for registering a method to implement termination logic of a concrete workflow step. This method
    /// is called by the following workflow:
    /// sequenceDiagram
    /// terminator->>client: IsClosingAllowed
    /// client->>terminator: ask if concret step can terminate
    /// terminator->>client: check closing prerequisites
    /// client->>terminator: ask for close
    /// terminator->>client: termination result
    /// </summary>
    /// <typeparam name="T">Generic type must implement <see cref="IWorkflowStep"/>.</typeparam>
    public interface IWorkflowStepTerminationInterruptor<T> where T : IWorkflowStep
    {
        /// <summary>
        /// Enables a client to close the workflow step
        /// </summary>
        void RegisterInterruptor(Func<bool> canTerminate);

        /// <summary>
        /// Enables a client to query if the workflow step can be closed
        /// </summary>
        /// <returns>True if workflow step can be closed otherwise false.</returns>
        /// <remarks>It is the responsibility of the workflow step itself deciding what to do in the way of the boolean answer.</remarks>
        bool CanTerminate();
    }
}
