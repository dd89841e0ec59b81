/*
 * Adds persistence and lifecycle hooks to a live workspace. It writes its state to a persistence
 * bag and restores from one for an expected patient, then is told when restore completes, when to
 * show and when it is activated.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public interface IMediaWorkspaceModelInternal :
        IMediaWorkspaceModel,
        ISessionPersistenceAware
    {
        /// <summary>
        /// Creates a dto with information stored in the media workspace.
        /// </summary>
        MediaWorkspacePersistenceBag ToDto();
        WorkspaceRestorationResult FromDto(Guid expectedPatientGuid, MediaWorkspacePersistenceBag persistedWorkspace);
        void OnRestoreCompleted();
        bool ShouldBePersisted();
        void Show();
        void OnActivated();
    }
}
