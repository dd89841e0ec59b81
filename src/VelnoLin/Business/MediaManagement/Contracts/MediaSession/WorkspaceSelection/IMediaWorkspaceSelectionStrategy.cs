/*
 * Contract for choosing a workspace for a set of media summaries; FixedMediaWorkspaceSelection
 * implements it by ignoring the media.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    public interface IMediaWorkspaceSelectionStrategy
    {
        IMediaWorkspaceBase SelectWorkspace(IEnumerable<IMediaSummaryContainer> media);
    }
}
