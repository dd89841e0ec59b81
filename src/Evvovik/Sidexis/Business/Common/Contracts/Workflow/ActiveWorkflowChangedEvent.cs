/*
 * Carries the workflow step that was active before a change together with the step that is active
 * now, so that a listener can react to both. Both values are set once, by the public constructor.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class ActiveWorkflowChangedEvent
    {
        private ActiveWorkflowChangedEvent()
        {            
        }
        public ActiveWorkflowChangedEvent(IWorkflowStep previousActiveWorkflowStep, IWorkflowStep activeWorkflowStep)
        {
            PreviousActiveWorkflowStep = previousActiveWorkflowStep;
            ActiveWorkflowStep = activeWorkflowStep;
        }

        public IWorkflowStep PreviousActiveWorkflowStep { get; private set; }
        public IWorkflowStep ActiveWorkflowStep { get; private set; }
    }
}
