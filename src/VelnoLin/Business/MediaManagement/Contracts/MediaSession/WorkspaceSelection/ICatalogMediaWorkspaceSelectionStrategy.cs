namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Selects a workspace from the catalog of workspace types that can show the media (a new workspace is created).
    /// </summary>
    public interface ICatalogMediaWorkspaceSelectionStrategy : IMediaWorkspaceSelectionStrategy
    {
    }
}
