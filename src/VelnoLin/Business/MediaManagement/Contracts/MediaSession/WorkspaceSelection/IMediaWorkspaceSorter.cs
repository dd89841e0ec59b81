/*
 * Orders workspaces with respect to the given media and keeps their element type, so lists of
 * either prototypes or live workspaces can be sorted.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    public interface IMediaWorkspaceSorter
    {
        IEnumerable<T> Sort<T>(IEnumerable<T> workspaces, IEnumerable<IMediaSummaryContainer> media)
            where T : class, IMediaWorkspaceBase;
    }
}
