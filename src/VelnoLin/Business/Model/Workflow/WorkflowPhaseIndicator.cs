/*
 * Keeps the current main workflow phase and lets only one registered setter change it. The first
 * non-null setter passed to RegisterAsWorkflowSetter is kept, and later SetActiveWorkflowPhase
 * calls must pass that same instance. Reads and writes of the phase go through one lock.
 */
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.Model.Workflow
{
    public class WorkflowPhaseIndicator : IWorkflowPhaseIndicator
    {
        private readonly object _lock;
        private IWorkflowPhaseSetter _registeredWorkflowSetter;
        /// <summary>
        /// Holds the enum's default value until a setter first changes it.
        /// </summary>
        private MainWorkflowPhases _activeWorkflowPhase;
        private readonly IFenterixEventAggregator _eventAggregator;

        public WorkflowPhaseIndicator(IFenterixEventAggregator eventAggregator)
        {
            _lock = new object();
            _eventAggregator = eventAggregator;
        }

        public MainWorkflowPhases GetActiveWorkflowPhase()
        {
            lock (_lock)
            {
                return _activeWorkflowPhase;
            }
        }

        public bool SetActiveWorkflowPhase(IWorkflowPhaseSetter setterInstance, MainWorkflowPhases newWorkflowPhase)
        {
            // The setter is compared by reference, so only the registered object passes. Unlike
            // registration, a failed set throws instead of returning false.
            if (_registeredWorkflowSetter == null || setterInstance != _registeredWorkflowSetter)
            {
                throw new FenterixInvalidArgumentException("Given setter instance is not registered, thus this set action is invalid!");
            }

            lock (_lock)
            {
                _activeWorkflowPhase = newWorkflowPhase;
            }

            return true;
        }

        public bool RegisterAsWorkflowSetter(IWorkflowPhaseSetter workflowSetter)
        {
            lock (_lock)
            {
                // Registration happens only once. Later callers get false and the first setter
                // stays in place.
                if (_registeredWorkflowSetter != null)
                {
                    return false;
                }

                if (workflowSetter == null)
                {
                    return false;
                }

                _registeredWorkflowSetter = workflowSetter;
            }

            return true;
        }
    }
}
