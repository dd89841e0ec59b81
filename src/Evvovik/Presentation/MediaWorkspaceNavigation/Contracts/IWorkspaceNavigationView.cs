namespace Evvovik.Presentation.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// Contract of the view WorkspaceNavigationView, as the modules and views use it.
    /// </summary>
    public interface IWorkspaceNavigationView
    {
    }
}
