/*
 * Termination interruptor for ExaminationWorkflowStep that adds nothing to its generic base.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class ExaminationWorkflowStepTerminationInterruptor : WorkflowStepTerminationInterruptorBase<ExaminationWorkflowStep>
    {
    }
}
