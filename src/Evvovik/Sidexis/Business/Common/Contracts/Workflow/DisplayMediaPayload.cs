/*
 * Display payload built from media summary containers passed in directly and stored as a read-only
 * snapshot.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public sealed class DisplayMediaPayload : DisplayPayload
    {
        private readonly ReadOnlyCollection<IMediaSummaryContainer> _mediaToDisplay;

        public DisplayMediaPayload(IEnumerable<IMediaSummaryContainer> mediaToDisplay, IMediaWorkspaceSelectionStrategy workspaceSelectionStrategy = null) : base(workspaceSelectionStrategy)
        {
            // Null input becomes an empty list. Otherwise ToList copies the sequence once, so a
            // lazy or changeable source is read only here and later changes to it do not show up.
            _mediaToDisplay = mediaToDisplay == null
                ? new ReadOnlyCollection<IMediaSummaryContainer>(new List<IMediaSummaryContainer>())
                : new ReadOnlyCollection<IMediaSummaryContainer>(mediaToDisplay.ToList());
        }

        protected override IReadOnlyList<IMediaSummaryContainer> GetMediaToDisplay()
        {
            return _mediaToDisplay;
        }
    }
}
