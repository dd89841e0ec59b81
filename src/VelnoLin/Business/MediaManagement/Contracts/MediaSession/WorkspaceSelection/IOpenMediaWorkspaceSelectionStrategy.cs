namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Selects one of the workspaces already open in the current session that can show the media.
    /// </summary>
    public interface IOpenMediaWorkspaceSelectionStrategy : IMediaWorkspaceSelectionStrategy
    {
    }
}
