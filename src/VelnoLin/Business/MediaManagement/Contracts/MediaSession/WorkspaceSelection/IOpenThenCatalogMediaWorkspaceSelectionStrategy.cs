namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Selects an open workspace if one can show the media, else one from the catalog.
    /// </summary>
    public interface IOpenThenCatalogMediaWorkspaceSelectionStrategy : IMediaWorkspaceSelectionStrategy
    {
    }
}
