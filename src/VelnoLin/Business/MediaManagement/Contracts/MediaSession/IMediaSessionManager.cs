using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Owns the single current session; opening another session replaces it rather than running
    /// alongside it.
    /// </summary>
    public interface IMediaSessionManager : INotifyPropertyChanged
    {
        IMediaSessionModel CurrentMediaSession { get; }
        bool IsCurrentSessionSaved { get; }
        bool IsSessionSaved(IMediaSessionModel session);

        /// <summary>
        /// Returns the existing current session when there is one, so callers never need to check
        /// for null first.
        /// </summary>
        IMediaSessionModel GetOrCreateCurrentMediaSession();
        void CloseCurrentMediaSession();

        WorkspaceRestorationResult RestoreMediaSession(Guid sessionGuid);

        /// <summary>
        /// Sets the current "session" that the user is working on. This means
        /// all other sessions are closed(), and the given mediaSessionModel is opened.
        /// </summary>
        /// <param name="mediaSessionModel"></param>
        void SetCurrentMediaSession(IMediaSessionModel mediaSessionModel);

        /// <summary>
        /// Asynchronous and cancellable because it queries stored sessions; includeDeleted widens
        /// the search to sessions marked as deleted.
        /// </summary>
        Task<MediaSessionSummary> TryGetLastSessionAsync(Guid patientGuid, bool includeDeleted = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Saves the current media session.
        /// </summary>
        void SaveCurrentMediaSession();

        /// <summary>
        /// Save session under different name.
        /// </summary>
        /// <param name="newSessionTitle">New name for session</param>
        void SaveCurrentMediaSessionAs(string newSessionTitle, bool forceOverwrite);

        /// <summary>
        /// Renames given session.
        /// </summary>
        /// <param name="sessionGuid">Session GUID</param>
        /// <param name="title">New session name</param>
        void RenameSession(Guid sessionGuid, string title);
        /// <summary>
        /// The return value reports whether a session was actually deleted, so callers must not
        /// assume success.
        /// </summary>
        bool DeleteSession(Guid sessionGuid);
        IReadOnlyCollection<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid);
        /// <summary>
        /// The overload without the flag leaves the handling of deleted sessions to the
        /// implementation.
        /// </summary>
        IReadOnlyCollection<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid, bool includeDeleted);
        Task<IReadOnlyCollection<MediaSessionSummary>> GetSessionsForPatientAsync(Guid patientGuid, bool includeDeleted);
        void SaveCurrentMediaSessionAsAnonymous();
        /// <summary>
        /// Locks are looked up by patient and session name, not by session Guid, so two sessions
        /// with the same title share one lock check.
        /// </summary>
        bool IsSessionLockedOnAnotherStation(Guid patientGuid, string sessionName);
        bool IsSessionOfCurrentPatientLockedOnAnotherStation(string sessionName);
        /// <summary>
        /// Stricter than the plain lock check: only exclusive or write locks count here, so a read
        /// lock held elsewhere does not block.
        /// </summary>
        bool IsSessionExclusivelyOrWriteLockedOnAnotherStation(Guid patientGuid, string sessionName);
    }
}
