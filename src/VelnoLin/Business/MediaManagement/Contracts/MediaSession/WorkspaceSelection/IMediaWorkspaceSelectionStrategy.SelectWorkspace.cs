/*
 * Picks one workspace for a set of media. The result may be a live workspace or a prototype, since
 * both derive from the base.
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
