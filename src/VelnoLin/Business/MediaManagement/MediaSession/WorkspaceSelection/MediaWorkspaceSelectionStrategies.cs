/*
 * Gathers the three workspace selection strategies into one object so callers can choose open
 * only, catalog only, or open then catalog by property. It adds no logic of its own and returns
 * exactly the instances it was built with.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection
{
    public class MediaWorkspaceSelectionStrategies : IMediaWorkspaceSelectionStrategies
    {
        private readonly ICatalogMediaWorkspaceSelectionStrategy _catalog;
        private readonly IOpenMediaWorkspaceSelectionStrategy _open;
        private readonly IOpenThenCatalogMediaWorkspaceSelectionStrategy _openThenCatalog;

        /// <summary>
        /// No null checks are made here, so a null argument comes back unchanged from the matching
        /// property.
        /// </summary>
        public MediaWorkspaceSelectionStrategies(
            ICatalogMediaWorkspaceSelectionStrategy catalog,
            IOpenMediaWorkspaceSelectionStrategy open,
            IOpenThenCatalogMediaWorkspaceSelectionStrategy openThenCatalog)
        {
            _catalog = catalog;
            _open = open;
            _openThenCatalog = openThenCatalog;
        }

        public IOpenThenCatalogMediaWorkspaceSelectionStrategy OpenThenCatalog => _openThenCatalog;
        public IOpenMediaWorkspaceSelectionStrategy Open => _open;
        public ICatalogMediaWorkspaceSelectionStrategy Catalog => _catalog;
    }
}
