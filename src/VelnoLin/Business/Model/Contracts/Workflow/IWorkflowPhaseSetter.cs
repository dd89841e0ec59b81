namespace VelnoLin.Business.Model.Contracts.Workflow
{
    /// <summary>
    /// Marks the one party that may change the main workflow phase, once it has registered with the
    /// <see cref="IWorkflowPhaseIndicator"/>.
    /// </summary>
    public interface IWorkflowPhaseSetter
    {
    }
}
