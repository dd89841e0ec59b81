namespace Evvovik.Business.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// The model behind the workspace navigation view model.
    /// </summary>
    public interface IMediaWorkspaceNavigationManager
    {
    }
}
