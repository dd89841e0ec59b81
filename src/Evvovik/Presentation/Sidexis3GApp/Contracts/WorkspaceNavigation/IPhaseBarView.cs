namespace Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation
{
    /// <summary>
    /// Contract of the view PhaseBarView, as the modules and views use it.
    /// </summary>
    public interface IPhaseBarView : VelnoLin.Presentation.Common.Contracts.IView<IPhaseBarViewModel>
    {
    }
}
