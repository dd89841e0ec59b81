/*
 * Picks an already-open workspace of the current media session for incoming media and returns null
 * when there is no session. The current workspace is tried first on its own, so it wins even if
 * the sorter would rank another open workspace higher. Only when it cannot take the media are the
 * other open workspaces filtered and sorted. A workspace whose LogicalCategoryName is
 * "PlanAndTreat" is never chosen.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection
{
    public class OpenMediaWorkspaceSelectionStrategy : MediaWorkspaceSelectionStrategyBase, IOpenMediaWorkspaceSelectionStrategy
    {
        private readonly IMediaSessionManager _mediaSessionManager;

        public OpenMediaWorkspaceSelectionStrategy(IMediaSessionManager mediaSessionManager, IMediaWorkspaceSorter sorter) : base(sorter)
        {
            _mediaSessionManager = mediaSessionManager;
        }


        public override IMediaWorkspaceBase SelectWorkspace(IEnumerable<IMediaSummaryContainer> media)
        {
            // Materialized once because every candidate's CanAdd and the sorter each read the
            // media, and a one-shot sequence could not be read again.
            IList<IMediaSummaryContainer> mediaList = media as IList<IMediaSummaryContainer> ?? media.ToList();

            var session = _mediaSessionManager.CurrentMediaSession;
            if (session == null)
            {
                return null;
            }

            var currentWS = session.CurrentMediaWorkspace;
            if (currentWS != null && currentWS.LogicalCategoryName != "PlanAndTreat")
            {
                var currentWorkspaceAsEnrichedCollection = new IMediaWorkspaceBase[] { currentWS };
                var currentWsSuitableMedia = SelectSuitable(currentWorkspaceAsEnrichedCollection,
                    mediaList);
                if (currentWsSuitableMedia != null)
                {
                    return currentWsSuitableMedia;
                }
            }

            // The current workspace is left out because it was already rejected above or belongs
            // to the excluded category. The != compares references on the interface type.
            var others = session.OpenMediaWorkspaces.Where(ws => ws != currentWS && ws.LogicalCategoryName != "PlanAndTreat");
            return SelectSuitable(others, mediaList);
        }
    }
}
