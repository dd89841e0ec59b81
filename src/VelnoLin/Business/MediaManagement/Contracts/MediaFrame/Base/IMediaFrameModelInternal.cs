using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Specifies a media frame model including members for the <see cref="MediaSessionManager"/>.
    /// </summary>
    public interface IMediaFrameModelInternal : IMediaFrameModel, ISessionPersistenceAware
    {
        /// <summary>
        /// Transform to DTO type.
        /// </summary>
        MediaFramePersistenceBag ToDto();

        /// <summary>
        /// Load from DTO type.
        /// </summary>
        void FromDto(System.Guid expextedPatientGuid, MediaFramePersistenceBag persistedFrame);

        /// <summary>
        /// Call after restoring <see cref="IMediaFrameModelInternal"/> was completed.
        /// </summary>
        void OnRestoreCompleted();

        /// <summary>
        /// Updates the underlying image filter that is reevaluated after process was restarted or migrated.
        /// </summary>
        void ReevaluateImageSourceHack();
    }
}
