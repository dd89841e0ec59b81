using System;
using Evvovik.Sidexis.Business.Common.Contracts.Services;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Encapsulates the logic dependent on the workflow and provides a steering interface of the main workflow. The owner of this type is
    /// responsible for command availability handling i.e. <see cref="CanPerformWorkflowStep{TStep}"/>so that they are disabled
    /// when the workflow engine states something like cannot perform the command.
    /// </summary>
    public interface IWorkflowManager
    {
        // Event to notify if workflow can be used or not.
        event Action<bool> EnableWorkflowChanged;

        /// <summary>
        /// Gets the current workflow step that is active, i.e. the last performed workflow step.
        /// </summary>
        IWorkflowStep ActiveWorkflowStep { get; }

        /// <summary>
        /// Raised when the active workflow step changes.
        /// </summary>
        event Action<ActiveWorkflowChangedEvent> ActiveWorkflowChanged;

        /// <summary>
        /// Gets a value indicating whether the workflow is enabled.
        /// </summary>
        bool IsWorkflowEnabled { get; }

        /// <summary>
        /// Try to retrieve a workflow step by its type.
        /// </summary>
        /// <typeparam name="TWorkflowStep">Workflow step type.</typeparam>
        /// <returns>The concret step or <c>null</c> if there is no step available.</returns>
        TWorkflowStep TryRetrieveWorkflowStep<TWorkflowStep>() where TWorkflowStep : IWorkflowStep;

        /// <summary>
        /// Checks if it is possible to perform a workflow.
        /// </summary>
        /// <typeparam name="TStep">Step to retrieve with input validity.</typeparam>
        /// <typeparam name="TPayload">Type of the payload argument for a certain workflow step.</typeparam>
        /// <param name="input">The payload argument for the workflow step.</param>
        /// <returns>A value indicating whether a step with particular input can be performed.</returns>
        bool CanPerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>;

        /// <summary>
        /// Checks if it is possible to perform a workflow.
        /// </summary>
        /// <typeparam name="TStep">Step to retrieve.</typeparam>
        /// <returns>A value indicating whether a step can be performed.</returns>
        bool CanPerformWorkflowStep<TStep>() where TStep : IWorkflowStep;

        /// <summary>
        /// Perform a workflow.
        /// </summary>
        /// <typeparam name="TStep">Step to retrieve.</typeparam>
        /// <typeparam name="TPayload">Type of the payload argument for a certain workflow step.</typeparam>
        /// <param name="input">The payload argument for the workflow step.</param>
        void PerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>;

        /// <summary>
        /// Perform a workflow.
        /// </summary>
        /// <typeparam name="TStep">Step to retrieve.</typeparam>
        void PerformWorkflowStep<TStep>() where TStep : IWorkflowStep;

        /// <summary>
        /// Enables the checking process of the properties
        /// </summary>
        void EnableWorkflow();

        /// <summary>
        /// Disables the checking process of the properties
        /// </summary>
        void DisableWorkflow();
    }
}
