/*
 * Shared base for workspace selection strategies. Each subclass decides which workspaces are
 * candidates and hands them to SelectSuitable. SelectSuitable keeps only the candidates that
 * accept the whole media list, orders them with the injected sorter and returns the first one, or
 * null if none fit.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection
{
    public abstract class MediaWorkspaceSelectionStrategyBase : IMediaWorkspaceSelectionStrategy
    {
        private readonly IMediaWorkspaceSorter _workspaceSorter;

        protected MediaWorkspaceSelectionStrategyBase(IMediaWorkspaceSorter workspaceSorter)
        {
            _workspaceSorter = workspaceSorter;
        }

        public abstract IMediaWorkspaceBase SelectWorkspace(IEnumerable<IMediaSummaryContainer> media);

        protected IMediaWorkspaceBase SelectSuitable(IEnumerable<IMediaWorkspaceBase> workspaceCandidates, IEnumerable<IMediaSummaryContainer> mediaList)
        {
            // Where is lazy, so CanAdd runs only when the sorted result is enumerated. A workspace
            // is kept only if it accepts the entire list, not part of it.
            var candidatesSuitableForMedia = workspaceCandidates.Where(mediaWorkspaceBase => mediaWorkspaceBase.CanAdd(mediaList));

            // FirstOrDefault gives null when there are no candidates or when none can add the
            // media.
            return _workspaceSorter.Sort(candidatesSuitableForMedia, mediaList).FirstOrDefault();
        }
    }
}
