namespace Evvovik.Presentation.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// Contract of the view model MediaWorkspaceNavigationViewModel, as the modules and views use it.
    /// </summary>
    public interface IMediaWorkspaceNavigationViewModel
    {
        string Title { get; }
    }
}
