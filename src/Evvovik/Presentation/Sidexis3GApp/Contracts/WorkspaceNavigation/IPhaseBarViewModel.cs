namespace Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation
{
    /// <summary>
    /// Contract of the view model of the workflow's phase bar, as the view uses it.
    /// </summary>
    public interface IPhaseBarViewModel : VelnoLin.Presentation.Common.Contracts.IViewModel<Evvovik.Sidexis.Business.Common.Contracts.Workflow.IMainWorkflowPhaseModel>
    {
    }
}
