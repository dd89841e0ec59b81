using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Specifies an object for selecting catalogued workspaces.
    /// </summary>
    public class CatalogMediaWorkspaceSelectionStrategy : MediaWorkspaceSelectionStrategyBase, ICatalogMediaWorkspaceSelectionStrategy
    {
        /// <summary>
        /// The media workspace manager
        /// </summary>
        private readonly IMediaWorkspaceManager _mediaWorkspaceManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="CatalogMediaWorkspaceSelectionStrategy"/> class.
        /// </summary>
        /// <param name="mediaWorkspaceManager">The media workspace manager.</param>
        /// <param name="sorter">The sorter.</param>
        public CatalogMediaWorkspaceSelectionStrategy(IMediaWorkspaceManager mediaWorkspaceManager, IMediaWorkspaceSorter sorter) : base(sorter)
        {
            // The catalog is read on each SelectWorkspace call, so prototypes registered after
            // construction are included.
            _mediaWorkspaceManager = mediaWorkspaceManager;
        }

        /// <inheritdoc />
        public override IMediaWorkspaceBase SelectWorkspace(IEnumerable<IMediaSummaryContainer> media)
        {
            // Candidates come from the whole catalog snapshot, not only those passing CanAdd.
            // Suitability filtering and ordering are left to SelectSuitable and the sorter passed
            // to the base class.
            return SelectSuitable(_mediaWorkspaceManager.MediaWorkspaceCatalog, media);
        }
    }
}
