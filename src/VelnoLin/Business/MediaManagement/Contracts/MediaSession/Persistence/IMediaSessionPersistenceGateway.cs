/*
 * Stores a patient's media sessions. It lists session summaries, optionally including deleted
 * ones, either synchronously or as a task. It also renames, deletes and moves a session to the top
 * of the recent list. Saving takes the session and the patient, and saves under a title, under a
 * new title with an overwrite flag, or anonymously with a flag for empty sessions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    public interface IMediaSessionPersistenceGateway
    {
        IReadOnlyCollection<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid, bool includeDeleted);
        Task<IReadOnlyCollection<MediaSessionSummary>> GetSessionsForPatientAsync(Guid patientGuid, bool includeDeleted);
		
        void PushSessionOnTopOfRecentList(Guid sessionGuid);
        void RenameSession(Guid sessionGuid, string title);
        bool DeleteSession(Guid sessionGuid);
        bool IsSessionSaved(IMediaSessionModel session);
        void SaveSession(IMediaSessionModel session, IPatientModel patient, string title);
        void SaveSessionAs(IMediaSessionModel session, IPatientModel patient, string title, bool forceOverwrite);
        void SaveSessionAsAnonymous(IMediaSessionModel session, IPatientModel patient, bool saveEmptySessions);
        /// <summary>
        /// By default deleted sessions are left out and no cancellation is passed.
        /// </summary>
        Task<MediaSessionSummary> TryGetLastSessionAsync(Guid patientGuid, bool includeDeleted = false, CancellationToken cancellationToken = default);
        void UpdateSessionHash(IMediaSessionModel session);
    }
}
