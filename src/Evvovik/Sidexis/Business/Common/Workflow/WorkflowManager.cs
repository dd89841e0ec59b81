/*
 * Holds the current workflow step and switches between registered steps on the UI dispatcher.
 * Steps are looked up by type from the factory on each call. A can-check needs the workflow
 * enabled, the active step willing to terminate, the target not mid-perform, and the target's own
 * CanPerform. Performing terminates the old step, swaps in the new one, raises
 * ActiveWorkflowChanged and then runs Perform, while an in-progress list blocks re-entrant
 * performs of the same step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Workflow
{
    public class WorkflowManager : IWorkflowManager
    {
        /// <summary>
        /// Invoked on every lookup, so the steps are enumerated afresh each time.
        /// </summary>
        private readonly Func<IEnumerable<IWorkflowStep>> _workflowSteps;
        private readonly IUIDispatcherContext _dispatcherContext;
        /// <summary>
        /// Steps whose perform is underway; an entry lives from just before the old step's
        /// OnTerminated until Perform returns or throws.
        /// </summary>
        private readonly List<IWorkflowStep> _performsInProgress;
        private IWorkflowStep _activeWorkflowStep;
        private bool _workflowEnabled;

        public event Action<bool> EnableWorkflowChanged;
        public event Action<ActiveWorkflowChangedEvent> ActiveWorkflowChanged;

        public WorkflowManager(Func<IEnumerable<IWorkflowStep>> worflowSteps, IUIDispatcherContext dispatcherContext)
        {
            _workflowSteps = worflowSteps;
            _dispatcherContext = dispatcherContext;
            _workflowEnabled = true;
            _performsInProgress = new List<IWorkflowStep>();
        }

        #region IWorkflowManager

        public IWorkflowStep ActiveWorkflowStep
        {
            get { return _activeWorkflowStep; }
        }

        public bool IsWorkflowEnabled
        {
            get { return _workflowEnabled; }
        }

        public bool CanPerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>
        {
            var step = RetrieveWorkflowStep<TStep>();
            return DoCanPerformWorkflowStep(step, () => step.CanPerform(input));
        }

        public void PerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>
        {
            var step = RetrieveWorkflowStep<TStep>();
            DoPerformWorkflowStep(step, () => step.CanPerform(input), () => step.Perform(input));
        }

        public bool CanPerformWorkflowStep<TStep>() where TStep : IWorkflowStep
        {
            var step = RetrieveWorkflowStep<TStep>();
            return DoCanPerformWorkflowStep(step, step.CanPerform);
        }

        public void PerformWorkflowStep<TStep>() where TStep : IWorkflowStep
        {
            var step = RetrieveWorkflowStep<TStep>();
            DoPerformWorkflowStep(step, step.CanPerform, step.Perform);
        }

        public TWorkflowStep TryRetrieveWorkflowStep<TWorkflowStep>() where TWorkflowStep : IWorkflowStep
        {
            // SingleOrDefault gives null when no step of the type is registered, and throws when
            // two registered steps are assignable to the type.
            return _workflowSteps().OfType<TWorkflowStep>().SingleOrDefault();
        }

        #endregion IWorkflowManager

        #region IWorkflowCoordinationManager

        public void EnableWorkflow()
        {
            _workflowEnabled = true;
            NotifyEnableWorkflowChanged(_workflowEnabled);
        }

        public void DisableWorkflow()
        {
            _workflowEnabled = false;
            NotifyEnableWorkflowChanged(_workflowEnabled);
        }
        #endregion IWorkflowCoordinationManager

        private TWorkflowStep RetrieveWorkflowStep<TWorkflowStep>() where TWorkflowStep : IWorkflowStep
        {
            var workflowStep = TryRetrieveWorkflowStep<TWorkflowStep>();
            // Turns a missing registration into an exception naming the type, so the public check
            // and perform methods never work on a null step.
            if (workflowStep == null)
            {
                throw new FenterixInvalidOperationException(string.Format("The step of type {0} is not registered.", typeof(TWorkflowStep).Name));
            }

            return workflowStep;
        }

        /// <summary>
        /// The checks stop at the first refusal and leave result false; the step's own CanPerform
        /// is called last, only when the others pass. The result is set inside the dispatched
        /// delegate and read after Invoke returns.
        /// </summary>
        private bool DoCanPerformWorkflowStep(IWorkflowStep step, Func<bool> canPerform)
        {
            bool result = false;
            _dispatcherContext.Invoke(() =>
            {
                if (!_workflowEnabled)
                {
                    return;
                }

                if (_activeWorkflowStep != null && !_activeWorkflowStep.CanTerminate())
                {
                    return;
                }

                if (_performsInProgress.Contains(step))
                {
                    return;
                }

                result = canPerform();
            });
            return result;
        }

        /// <summary>
        /// Unlike the can-check, this re-tests only the step's CanPerform and the in-progress list,
        /// not the enabled flag or CanTerminate, and it throws instead of returning false.
        /// </summary>
        private void DoPerformWorkflowStep(IWorkflowStep step, Func<bool> canPerform, Action invokeOnNavigated)
        {
            _dispatcherContext.Invoke(() =>
            {
                if (!canPerform())
                {
                    throw new CannotPerformWorkflowStepException("Cannot perform workflow step " + step + ". Active workflow step: " + (_activeWorkflowStep != null ? _activeWorkflowStep.ToString() : "-"));
                }
                if (_performsInProgress.Contains(step))
                {
                    throw new CannotPerformWorkflowStepException(string.Format("The workflow step {0} is already performing and cannot perform twice.", step.GetType().FullName));
                }
                try
                {
                    _performsInProgress.Add(step);
                    if (_activeWorkflowStep != null)
                    {
                        _activeWorkflowStep.OnTerminated();
                    }

                    // The step is swapped in before the event and Perform, so handlers such as
                    // KeyWorkflow's back-navigation tracking see the new step, and it stays active
                    // if Perform throws.
                    var previous = _activeWorkflowStep;
                    _activeWorkflowStep = step;
                    var activeWorkflowChangedHandler = ActiveWorkflowChanged;
                    if (activeWorkflowChangedHandler != null)
                    {
                        activeWorkflowChangedHandler(new ActiveWorkflowChangedEvent(previous, _activeWorkflowStep));
                    }
                    invokeOnNavigated();
                }
                finally
                {
                    // Removal in finally lets the step be performed again after a throwing handler
                    // or Perform.
                    _performsInProgress.Remove(step);
                }
            });
        }
        /// <summary>
        /// The handler is copied before the null check so that a concurrent unsubscribe cannot null
        /// it before the call; it is raised through the dispatcher.
        /// </summary>
        private void NotifyEnableWorkflowChanged(bool enabled)
        {
            var enableWorkflowChangedHandler = EnableWorkflowChanged;
            if (enableWorkflowChangedHandler != null)
            {
                _dispatcherContext.Invoke(() => enableWorkflowChangedHandler(enabled));
            }
        }
    }
}
