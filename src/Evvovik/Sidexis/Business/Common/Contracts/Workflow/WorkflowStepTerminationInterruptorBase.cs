using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Collects the checks that may keep the step <typeparamref name="T"/> from ending; the step may
    /// end only when every registered check allows it.
    /// </summary>
    public abstract class WorkflowStepTerminationInterruptorBase<T> : IWorkflowStepTerminationInterruptor<T> where T : IWorkflowStep
    {
        private readonly List<Func<bool>> _canTerminateChecks = new List<Func<bool>>();

        public void RegisterInterruptor(Func<bool> canTerminate)
        {
            lock (_canTerminateChecks)
                _canTerminateChecks.Add(canTerminate);
        }

        public bool CanTerminate()
        {
            List<Func<bool>> checks;
            lock (_canTerminateChecks)
                checks = _canTerminateChecks.ToList();
            return checks.All(canTerminate => canTerminate());
        }
    }
}
