/*
 * Display payload built from an AddFramesContext. At construction the helper turns each frame's
 * media root into a summary container, and the base class hands out that fixed list as the media
 * to display.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public sealed class DisplayFramePayload : DisplayPayload
    {
        private readonly ReadOnlyCollection<IMediaSummaryContainer> _mediaSummaries;

        public DisplayFramePayload(IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper, AddFramesContext addFramesContext, IMediaWorkspaceSelectionStrategy workspaceSelectionStrategy = null) : base(workspaceSelectionStrategy)
        {
            AddFramesContext = addFramesContext;
            // A null context or a null Frames list gives an empty collection, and the helper is
            // not called in that case. Otherwise ToList maps every frame once, so later changes to
            // the frames are not reflected; for example, three frames give three containers in
            // frame order.
            _mediaSummaries = addFramesContext?.Frames == null
                ? new ReadOnlyCollection<IMediaSummaryContainer>(new List<IMediaSummaryContainer>())
                : new ReadOnlyCollection<IMediaSummaryContainer>(addFramesContext.Frames.Select(it => mediaBaseModelToSummaryHelper.GetMediaContainerForRepresentative(it.MediaRoot)).ToList());
            
        }

        public AddFramesContext AddFramesContext { get; private set; }   

        protected override IReadOnlyList<IMediaSummaryContainer> GetMediaToDisplay()
        {
            return _mediaSummaries;
        }
    }
}
