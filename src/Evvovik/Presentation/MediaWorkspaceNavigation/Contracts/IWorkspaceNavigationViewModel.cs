namespace Evvovik.Presentation.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// Contract of the view model WorkspaceNavigationViewModel, as the modules and views use it.
    /// </summary>
    public interface IWorkspaceNavigationViewModel
    {
    }
}
