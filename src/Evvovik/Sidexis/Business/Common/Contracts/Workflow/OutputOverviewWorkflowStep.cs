/*
 * Presents the output overview as a workflow step that can always be terminated. Checking, showing
 * and ending output all go through a context from the factory, fetched anew on each call.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class OutputOverviewWorkflowStep : IWorkflowStep<Void>
    {
        private readonly Func<IOutputOverviewWorkflowStepContext> _context;
        public OutputOverviewWorkflowStep(Func<IOutputOverviewWorkflowStepContext> context)
        {
            _context = context;
        }

        public bool CanTerminate()
        {
            return true;
        }
        public bool CanPerform() { return _context().CanShowOutputOverview; }
        public void Perform(Void input) { Perform(); }
        /// <summary>
        /// Leaving the step ends the output through the context.
        /// </summary>
        public void OnTerminated()
        {
            _context().EndOutput();
        }
        public void Perform() { _context().ShowOutputOverview(); }
        public bool CanPerform(Void input) { return CanPerform(); }

    }
}
