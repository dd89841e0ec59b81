/*
 * Groups three workspace selection strategies: open workspaces, catalog prototypes, and open
 * workspaces followed by the catalog.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    public interface IMediaWorkspaceSelectionStrategies
    {
        IOpenMediaWorkspaceSelectionStrategy Open { get; }
        ICatalogMediaWorkspaceSelectionStrategy Catalog { get; }
        IOpenThenCatalogMediaWorkspaceSelectionStrategy OpenThenCatalog { get; }
    }
}
