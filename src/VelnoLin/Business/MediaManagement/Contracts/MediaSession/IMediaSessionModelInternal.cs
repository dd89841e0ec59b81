/*
 * Adds persistence to a media session: it converts to and from a persistence bag, checked against
 * an expected patient guid, and lets its creation time and title be set directly.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public interface IMediaSessionModelInternal : IMediaSessionModel, ISessionPersistenceAware
    {
        MediaSessionPersistenceBag ToDto();

        WorkspaceRestorationResult FromDto(Guid expectedPatientGuid, MediaSessionPersistenceBag persistedSession);

        void UpdateCreationTimeStamp(DateTime dateTime);
        void UpdateTitle(string title);
    }
}
