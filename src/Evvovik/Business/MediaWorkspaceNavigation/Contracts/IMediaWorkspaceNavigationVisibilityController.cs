namespace Evvovik.Business.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// Shows the workspace navigation view in the media workspace phase only; resolved once at start-up.
    /// </summary>
    public interface IMediaWorkspaceNavigationVisibilityController
    {
    }
}
