/*
 * Describes a workspace choice as a target media workspace plus its category information.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Presentation.Controls.Contracts
{
    public interface IWorkspaceInfo
    {
        IMediaWorkspaceBase TargetWorkspace { get;}

        WorkspaceCategoryInfo WorkspaceCategoryInfo { get; }
    }
}
