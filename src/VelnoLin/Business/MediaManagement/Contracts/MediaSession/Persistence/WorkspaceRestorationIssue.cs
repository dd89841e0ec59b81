/*
 * Names the reasons why a workspace or its frames could not be restored from a saved session.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    public enum WorkspaceRestorationIssue
    {
        WorkspaceTypeNotFound,
        FrameRestoreException,
        MediaDeleted,
        CannotAllocateMemory,
        CannotLockMedia,
        MediaExcluded,
        MediaMoved,
        NoValidWorkspace,
    }
}
