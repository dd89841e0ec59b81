/*
 * Holds one media workspace search result together with a workspace category info; nothing is
 * validated, so either settable property may be null.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    internal class SearchResultUiDescriptionSetPair
    {
        public MediaWorkspaceSearchResult SearchResult { get; set; }
        public WorkspaceCategoryInfo UiDescriptionSet { get; set; }
    }
}
