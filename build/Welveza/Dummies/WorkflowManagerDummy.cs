/*
 * An IWorkflowManager implementation that does nothing: queries return false or default, actions
 * have empty bodies, and the declared events are never raised.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;

namespace WELVEZA.Dummies
{
    class WorkflowManagerDummy : IWorkflowManager
    {
        /// <summary>
        /// No setter, initializer or constructor assigns this, so it stays null; IsWorkflowEnabled
        /// likewise stays false.
        /// </summary>
        public IWorkflowStep ActiveWorkflowStep { get; }

        public bool IsWorkflowEnabled { get; }

        public event Action<bool> EnableWorkflowChanged;
        public event Action<ActiveWorkflowChangedEventArgs> ActiveWorkflowChanged;
        public event Action<object, CanPerformWorkflowChangedEventArgs> CanPerformWorkflowStepChanged;
        public event Action<object, WorkflowStepAddedEventArgs> WorkflowStepAdded;

        public TWorkflowStep TryRetrieveWorkflowStep<TWorkflowStep>() where TWorkflowStep : IWorkflowStep
        {
            // Gives null for reference-type steps or a zero-initialised value for struct steps.
            return default(TWorkflowStep);
        }

        public bool CanPerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>
        {
            // Returns false whatever the payload, so no step is ever reported as performable.
            return false;
        }

        public bool CanPerformWorkflowStep<TStep>() where TStep : IWorkflowStep
        {
            return false;
        }

        public void PerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>
        {
        }

        public void PerformWorkflowStep<TStep>() where TStep : IWorkflowStep
        {
        }

        public void EnableWorkflow()
        {
        }

        public void DisableWorkflow()
        {
        }

        public void SubscribeForWorkflowStepEvents()
        {
        }

        /// <summary>
        /// The step is discarded, so ActiveWorkflowStep stays null and WorkflowStepAdded is not
        /// raised.
        /// </summary>
        public void AddWorkflowStep(IWorkflowStep step)
        {
        }
    }
}
