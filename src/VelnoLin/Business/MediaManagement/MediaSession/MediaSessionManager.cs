/*
 * Holds the single current media session, shared behind _currentMediaSessionLock, and exposes
 * saving, restoring, renaming and lock queries for stored sessions. Persistence work goes through
 * the gateway and the data service, while lock queries ask the locker for locks that other owners
 * hold on a stored session's Guid. Restoring and saving need a registered patient, and saving also
 * needs a current session with at least one open workspace. The constructor subscribes to events,
 * so Dispose must run to remove those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using MediaSessionPersistanceChangedEvent = VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents.SessionEvents.MediaSessionPersistanceChangedEvent;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    public sealed partial class MediaSessionManager : NotifyPropertyChangedBase, IMediaSessionManager
    {
        /// <summary>
        /// Guards reads and swaps of _currentMediaSession. ReplaceCurrentMediaSession enters it
        /// only when the calling thread does not already hold it.
        /// </summary>
        private readonly object _currentMediaSessionLock = new object();

        /// <summary>
        /// Produces every new and restored session. For restoring to succeed, the returned object
        /// must also implement ISessionPersistenceAware, or OverrideGuid throws.
        /// </summary>
        private readonly Func<IMediaSessionModelInternal> _sessionFactory;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILocker _locker;
        private readonly IMediaSessionDataService _mediaSessionDataService;
        private readonly IMediaSessionPersistenceGateway _mediaSessionPersistenceGateway;
        private readonly ILogger _logger;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IMediaManager _mediaManager;
        private readonly INamespace _namespace;

        /// <summary>
        /// Written only by ReplaceCurrentMediaSession. CurrentMediaSession reads it under the lock,
        /// while RenameSession and the title handler read it without the lock.
        /// </summary>
        private IMediaSessionModelInternal _currentMediaSession;
        private bool _isDisposed = false;
        /// <summary>
        /// Both lock fields are set together when a session with a positive MediaSessionId becomes
        /// current. The write lock is released soon after by ConditionallyReduceToReadLock, so
        /// normally only the read lock stays held.
        /// </summary>
        private LockRequest _readLock;
        private LockRequest _writeLock;


        public MediaSessionManager(
            Func<IMediaSessionModelInternal> sessionFactory,
            IFenterixEventAggregator eventAggregator,
            IMediaSessionDataService mediaSessionDataService,
            ILocker locker,
            ILoggerService loggerService,
            IMediaManager mediaManager,
            INamespaceRepository namespaceRepository,
            IMediaSessionPersistenceGateway mediaSessionPersistenceGateway,
            IPatientRegistrationManager patientRegistrationManager)
        {
            _sessionFactory = sessionFactory;
            _eventAggregator = eventAggregator;
            _mediaSessionDataService = mediaSessionDataService;
            _locker = locker;
            _logger = loggerService.GetLogger(GetType());
            // Workspace and frame metadata for restored sessions is always loaded from this fixed
            // namespace.
            _namespace = namespaceRepository.GetNamespaceFor("FENTERIX.Internal.MediaSessionPersistence");
            _mediaManager = mediaManager;
            _mediaSessionPersistenceGateway = mediaSessionPersistenceGateway;
            _patientRegistrationManager = patientRegistrationManager;

            // Subscriptions start with construction and end only when Dispose(true) runs.
            RegisterAtEvents();
        }

        #region Public API

        #region Properties

        /// <summary>
        /// Get the currently active media session.
        /// </summary>
        public IMediaSessionModel CurrentMediaSession
        {
            // Only the field read is locked, so another thread can replace the session right after
            // it is returned.
            get
            {
                IMediaSessionModel sessionToReturn;

                lock (_currentMediaSessionLock)
                    sessionToReturn = _currentMediaSession;

                return sessionToReturn;
            }
        }

        /// <summary>
        /// Goes through CurrentMediaSession, so the gateway receives null when no session is
        /// current.
        /// </summary>
        public bool IsCurrentSessionSaved => _mediaSessionPersistenceGateway.IsSessionSaved(CurrentMediaSession);

        public bool IsSessionSaved(IMediaSessionModel session)
        {
            return _mediaSessionPersistenceGateway.IsSessionSaved(session);
        }

        #endregion
        #region Setter

        /// <summary>
        /// Get current session or create a new one if there currently is none.
        /// </summary>
        /// <returns>Returns current media session.</returns>
        public IMediaSessionModel GetOrCreateCurrentMediaSession()
        {
            bool sessionWasSet;
            IMediaSessionModel previousSession;
            IMediaSessionModelInternal mediaSessionModel;

            // The null check and the creation happen under one lock, so two threads cannot both
            // create a session. The nested ReplaceCurrentMediaSession sees the lock already held
            // and does not enter it again.
            lock (_currentMediaSessionLock)
            {
                if (_currentMediaSession != null)
                    return _currentMediaSession;

                // No current session, therefore create one and set it.
                mediaSessionModel = _sessionFactory.Invoke();
                // Passing false defers notification until the lock is released, while the write
                // lock is still reduced inside this call.
                sessionWasSet = SetCurrentMediaSession(mediaSessionModel, false, out previousSession);
            }

            // Do the notification outside the locked session; this ensures that no deadlock can occur between main thread and background thread.
            if (sessionWasSet)
                HandleSessionCleanUpAndNotification(previousSession, mediaSessionModel);

            return mediaSessionModel;
        }

        #endregion
        #region Data

        /// <summary>
        /// Restore a session
        /// </summary>
        /// <param name="sessionGuid">Guid of media session.</param>
        public WorkspaceRestorationResult RestoreMediaSession(Guid sessionGuid)
        {
            // The patient is read before the try block, so a missing patient throws without being
            // logged below.
            IPatientModel patient = _patientRegistrationManager.RegisteredPatient;

            if (patient is null)
                throw new FenterixInvalidOperationException("Cannot restore a session because no patient is registered.");

            try
            {
                // A non-empty Guid must resolve to a stored session that belongs to the registered
                // patient, and Guid.Empty falls through to the final throw. Every failure in this
                // block, including these checks, is logged with the patient's Guid and rethrown
                // unchanged.
                if (sessionGuid != Guid.Empty)
                {
                    MediaSessionDto sessionDto = _mediaSessionDataService.GetByGuid(sessionGuid);

                    if (sessionDto is null)
                        throw new FenterixInvalidOperationException($"Cannot restore the session with Guid '{sessionGuid}' because no session was found.");

                    if (sessionDto.PatientGuid != patient.Guid)
                        throw new FenterixInvalidOperationException($"Cannot restore the session with Guid '{sessionGuid}' because the registered patient does not match the session's patient.");

                    return RestoreMediaSession(sessionGuid, patient.Guid, sessionDto);
                }

                throw new FenterixInvalidOperationException($"Cannot restore a session using the Guid '{Guid.Empty}' because this is no valid session identifier.");
            }
            catch (Exception e)
            {
                _logger.Error($"Could not restore last session for patient with Guid '{patient.Guid}'.", e);
                throw;
            }
        }

        /// <summary>
        /// Save the current media session.
        /// </summary>
        public void SaveCurrentMediaSession()
        {
            IPatientModel patient = _patientRegistrationManager.RegisteredPatient;
            
            // Nothing is saved, and no error is raised, when there is no current session, no
            // registered patient, the session is already saved, or it has no open workspace.
            IMediaSessionModel session = CurrentMediaSession;
            if (session is null)
                return;

            if (patient is null)
                return;

            if (_mediaSessionPersistenceGateway.IsSessionSaved(session))
                return;

            if (session.OpenMediaWorkspaces?.Any() != true)
                return;

            // Anonymous sessions are saved with false as the third argument and only trigger a WPF
            // command requery. No persistence-changed event is published for them.
            if (session.IsAnonymous)
            {
                _mediaSessionPersistenceGateway.SaveSessionAsAnonymous(session, patient, false);
                CommandManager.InvalidateRequerySuggested();
                return;
            }

            _mediaSessionPersistenceGateway.SaveSessionAs(session, patient, session.Title, false);
            // Subscribers receive the patient Guid, the session Guid and this machine's name as
            // the sending station.
            _eventAggregator.GetEvent<MediaSessionPersistanceChangedEvent>().Publish(new SessionPersistanceChangedArgs(patient.Guid, session.Guid, Environment.MachineName));
        }

        /// <summary>
        /// Unlike SaveCurrentMediaSession, this does not check whether the session is already
        /// saved. A save under the new title is attempted whenever a patient, a session and at
        /// least one open workspace exist, and forceOverwrite is passed to the gateway unchanged.
        /// </summary>
        public void SaveCurrentMediaSessionAs(string newSessionTitle, bool forceOverwrite = false)
        {
            IPatientModel patient = _patientRegistrationManager.RegisteredPatient;

            IMediaSessionModel session = CurrentMediaSession;
            if (session is null)
                return;

            if (patient is null)
                return;

            if (session.OpenMediaWorkspaces?.Any() != true)
                return;

            _mediaSessionPersistenceGateway.SaveSessionAs(session, patient, newSessionTitle, forceOverwrite);
            _eventAggregator.GetEvent<MediaSessionPersistanceChangedEvent>().Publish(new SessionPersistanceChangedArgs(patient.Guid, session.Guid, Environment.MachineName));
        }

        /// <summary>
        /// Passes true where SaveCurrentMediaSession passes false for anonymous sessions. It also
        /// skips the already-saved check and publishes no event.
        /// </summary>
        public void SaveCurrentMediaSessionAsAnonymous()
        {
            IPatientModel patient = _patientRegistrationManager.RegisteredPatient;

            IMediaSessionModel session = CurrentMediaSession;
            if (session is null)
                return;

            if (patient is null)
                return;

            if (session.OpenMediaWorkspaces?.Any() != true)
                return;

            _mediaSessionPersistenceGateway.SaveSessionAsAnonymous(session, patient, true);
        }

        #endregion
        #region General

        /// <summary>
        /// Closing is a swap to null, so it takes the same lock release and notification path as
        /// any other switch. Exceptions reach the caller.
        /// </summary>
        public void CloseCurrentMediaSession()
        {
            SetCurrentMediaSession(null);
        }

        public void SetCurrentMediaSession(IMediaSessionModel mediaSessionModel)
        {
            // Notification and cleanup happen inside this call, so the returned previous session
            // is not needed and is discarded.
            SetCurrentMediaSession(mediaSessionModel, true, out IMediaSessionModel previousSession);
        }

        /// <summary>
        /// Empty Guids and blank titles are logged as a warning and ignored. Otherwise the rename
        /// is stored first, and the in-memory title changes only when the renamed session is the
        /// current one, read from the field without the lock.
        /// </summary>
        public void RenameSession(Guid sessionGuid, string title)
        {
            if (sessionGuid == Guid.Empty || string.IsNullOrWhiteSpace(title))
            {
                _logger.Warn("MediaSessionManager - RenameSession failed -> new session title empty or session guid not valid.");
                return;
            }

            _mediaSessionPersistenceGateway.RenameSession(sessionGuid, title);

            IMediaSessionModelInternal oldSession = _currentMediaSession;

            if (oldSession == null || oldSession.Guid != sessionGuid)
                return;

            oldSession.UpdateTitle(title);
        }

        public bool DeleteSession(Guid sessionGuid)
        {
            return _mediaSessionPersistenceGateway.DeleteSession(sessionGuid);
        }

        /// <summary>
        /// Excludes deleted sessions. The overload below lets the caller choose.
        /// </summary>
        public IReadOnlyCollection<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid)
        {
            return _mediaSessionPersistenceGateway.GetSessionsForPatient(patientGuid, false);
        }

        public IReadOnlyCollection<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid, bool includeDeleted)
        {
            return _mediaSessionPersistenceGateway.GetSessionsForPatient(patientGuid, includeDeleted);
        }

        public Task<IReadOnlyCollection<MediaSessionSummary>> GetSessionsForPatientAsync(Guid patientGuid, bool includeDeleted)
        {
            return _mediaSessionPersistenceGateway.GetSessionsForPatientAsync(patientGuid, includeDeleted);
        }

        public Task<MediaSessionSummary> TryGetLastSessionAsync(Guid patientGuid, bool includeDeleted = false, CancellationToken cancellationToken = default)
        {
            return _mediaSessionPersistenceGateway.TryGetLastSessionAsync(patientGuid, includeDeleted, cancellationToken);
        }

        public bool IsSessionLockedOnAnotherStation(Guid patientGuid, string sessionName)
        {
            // Resolves the stored session by patient and name, passing false as the third
            // argument. Any lock of any level that other owners hold on that Guid then counts as
            // locked.
            Guid sessionGuid = _mediaSessionDataService.TryGetSessionGuidForPatient(patientGuid, sessionName, false);

            // Without a stored session there is nothing that can be locked.
            if (sessionGuid == Guid.Empty)
                return false;

            return _locker.GetHeldLocks(LockOwnerScope.Others).Any(lockInfo => lockInfo.InstanceId.Equals(sessionGuid));
        }

        public bool IsSessionExclusivelyOrWriteLockedOnAnotherStation(Guid patientGuid, string sessionName)
        {
            // Uses the same lookup, but read locks held elsewhere are ignored. Only Write or
            // Exclusive level makes the result true.
            Guid sessionGuidForPatient = _mediaSessionDataService.TryGetSessionGuidForPatient(patientGuid, sessionName, false);

            // Without a stored session there is nothing that can be locked.
            if (sessionGuidForPatient == Guid.Empty)
                return false;

            return _locker.GetHeldLocks(LockOwnerScope.Others)
                          .Any(lockInfo => lockInfo.InstanceId.Equals(sessionGuidForPatient)
                                           && (lockInfo.Level is LockLevel.Write || lockInfo.Level is LockLevel.Exclusive));
        }

        public bool IsSessionOfCurrentPatientLockedOnAnotherStation(string sessionName)
        {
            // With no registered patient the result is false, without any lookup.
            if (_patientRegistrationManager.RegisteredPatient is null)
                return false;

            return IsSessionLockedOnAnotherStation(_patientRegistrationManager.RegisteredPatient.Guid, sessionName);
        }

        #endregion

        #endregion

        #region IDispose Implementation
        /// <summary>
        /// Only unsubscribes the events and marks the manager disposed. It does not close the
        /// current session or release its locks.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
