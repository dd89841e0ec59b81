/*
 * Implements the locking and hand-over steps behind the public session API.
 * ReplaceCurrentMediaSession swaps the current session under _currentMediaSessionLock, releases
 * the old session's locker locks, and takes read and write locks for the new session when its
 * MediaSessionId is above zero. HandleSessionCleanUpAndNotification then raises change
 * notifications and removes the old session's workspaces, and ConditionallyReduceToReadLock drops
 * the write lock so only the read lock stays held. Restoring builds a fresh session from a
 * MediaSessionDto plus metadata loaded per workspace and frame. Two event handlers invalidate
 * media cache entries that no open workspace still uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using CurrentMediaSessionChangedEvent = VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents.CurrentMediaSessionChangedEvent;
using CurrentMediaSessionChangedEventArgs = VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents.CurrentMediaSessionChangedEventArgs;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    public sealed partial class MediaSessionManager
    {
        /// <summary>
        /// A null newSession clears the current session, and a non-null one that is not
        /// IMediaSessionModelInternal throws. It returns false with previousSession null when
        /// nothing changes. Otherwise it returns true with the old session, possibly null, in
        /// previousSession and leaves notification to the caller.
        /// </summary>
        private bool ReplaceCurrentMediaSession(IMediaSessionModel newSession, out IMediaSessionModel previousSession)
        {
            // Monitor.IsEntered is true when this thread already holds the lock, as when
            // GetOrCreateCurrentMediaSession calls in. So the lock is entered here, and exited in
            // finally, only when this call actually took it.
            bool lockTaken = !System.Threading.Monitor.IsEntered(_currentMediaSessionLock);
            if (lockTaken)
                System.Threading.Monitor.Enter(_currentMediaSessionLock);

            try
            {
                IMediaSessionModelInternal internalSession = newSession as IMediaSessionModelInternal;
                if (newSession is not null && internalSession is null)
                    throw new FenterixInvalidArgumentException();

                // This is a reference comparison. Setting the instance that is already current, or
                // null when nothing is current, changes nothing and touches no locks.
                if (internalSession == _currentMediaSession)
                {
                    previousSession = null;
                    return false;
                }

                // Locks are released only when the outgoing session has a positive MediaSessionId.
                // Whichever of the read and write locks are still held go into one ReleaseLocks
                // call, and an empty list is passed when neither is.
                if (_currentMediaSession != null && _currentMediaSession.MediaSessionId > 0)
                {
                    List<LockRequest> locksToRelease = new List<LockRequest>();

                    if (_readLock != null)
                        locksToRelease.Add(_readLock);
                    if (_writeLock != null)
                        locksToRelease.Add(_writeLock);

                    _locker.ReleaseLocks(locksToRelease);

                    _readLock = null;
                    _writeLock = null;
                }

                // The field is cleared before locks for the new session are requested. If
                // AcquireLocks throws, no session is current and the old session has already lost
                // its locks.
                previousSession = _currentMediaSession;
                _currentMediaSession = null;

                // A read lock and a write lock on the new session's Guid are requested together.
                // Callers then drop the write lock through ConditionallyReduceToReadLock.
                if (internalSession != null && internalSession.MediaSessionId > 0)
                {
                    LockRequest writeLockRequest = new LockRequest(internalSession.Guid, LockLevel.Write, LockType.Session);
                    LockRequest readLockRequest = new LockRequest(internalSession.Guid, LockLevel.Read, LockType.Session);
                    _locker.AcquireLocks(new List<LockRequest> { readLockRequest, writeLockRequest });
                    _writeLock = writeLockRequest;
                    _readLock = readLockRequest;
                }

                _currentMediaSession = internalSession;

                return true;
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(_currentMediaSessionLock);
            }
        }

        /// <summary>
        /// This is called after a swap that returned true. GetOrCreateCurrentMediaSession calls it
        /// only after leaving _currentMediaSessionLock. The published event carries the registered
        /// patient's Guid, or null when there is no registration manager or no registered patient.
        /// </summary>
        private void HandleSessionCleanUpAndNotification(IMediaSessionModel oldSession, IMediaSessionModel newSession)
        {
            RaisePropertyChanged(nameof(CurrentMediaSession));

            Guid? patientGuid;
            IPatientRegistrationManager patientRegistrationManager = _patientRegistrationManager;
            if (patientRegistrationManager is null)
            {
                patientGuid = null;
            }
            else
            {
                IPatientModel registeredPatient = patientRegistrationManager.RegisteredPatient;
                if (registeredPatient is null)
                    patientGuid = null;
                else
                    patientGuid = new Guid?(registeredPatient.Guid);
            }

            _eventAggregator.GetEvent<CurrentMediaSessionChangedEvent>().Publish(new CurrentMediaSessionChangedEventArgs(
                oldSession: oldSession,
                newSession: newSession,
                patientGuid: patientGuid));

            // ToList snapshots the workspaces, so the removal loop does not enumerate the live
            // collection. Removal happens only after subscribers have received the change event.
            oldSession?.OpenMediaWorkspaces.ToList().ForEach(oldSession.Remove);
        }

        /// <summary>
        /// Works on whatever write lock the manager holds, not on the given session. It releases
        /// that lock and clears the field so only _readLock remains. When no write lock is held, as
        /// after a swap to a session whose MediaSessionId is zero or less, it does nothing.
        /// </summary>
        private void ConditionallyReduceToReadLock(IMediaSessionModel sessionModel)
        {
            // Now also that the session instance is saved, downgrade the write lock to a read lock
            if (_writeLock is null)
                return;

            // Get rid of write lock
            _locker.ReleaseLock(_writeLock);

            // Clearing the field makes a repeated call a no-op and keeps
            // ReplaceCurrentMediaSession from releasing this lock a second time.
            _writeLock = null;
        }

        /// <summary>
        /// With performNotifyAndCleanUp true, notification runs here and previousSession comes back
        /// null. With false, the caller receives the old session and must call
        /// HandleSessionCleanUpAndNotification itself. The finally block drops the write lock even
        /// when the swap throws.
        /// </summary>
        private bool SetCurrentMediaSession(IMediaSessionModel mediaSessionModel, bool performNotifyAndCleanUp, out IMediaSessionModel previousSession)
        {
            bool sessionWasSet;

            try
            {
                sessionWasSet = ReplaceCurrentMediaSession(mediaSessionModel, out previousSession);
                if (sessionWasSet && performNotifyAndCleanUp)
                {
                    HandleSessionCleanUpAndNotification(previousSession, mediaSessionModel);
                    previousSession = null;
                }
            }
            finally
            {
                ConditionallyReduceToReadLock(mediaSessionModel);
            }

            return sessionWasSet;
        }

        /// <summary>
        /// Each workspace and frame of the DTO is paired with its stored metadata before FromDto
        /// runs. When restoration fails or leaves no open workspace, an empty workspace is added if
        /// none is open, and the first open workspace becomes current if none is. The FromDto
        /// result is returned unchanged in every case.
        /// </summary>
        private WorkspaceRestorationResult RestoreMediaSessionFromMetadata(
            Guid patientGuid,
            MediaSessionDto sessionDto,
            IMediaSessionModelInternal restoredSession)
        {
            MediaSessionPersistenceBag mediaWorkspaceBag = new MediaSessionPersistenceBag(sessionDto, sessionDto.MediaWorkspaceDtos.Select(MapToMediaWorkspacePersistenceBag).ToList());
            
            WorkspaceRestorationResult result = restoredSession.FromDto(patientGuid, mediaWorkspaceBag);

            if (result.OverallSuccess && restoredSession.OpenMediaWorkspaces.Count != 0)
                return result;

            // An empty media list is passed only to give the session a workspace. The out values
            // are not read afterwards.
            if (restoredSession.OpenMediaWorkspaces.Count == 0)
                restoredSession.TryAddMedia(new List<IMediaSummaryContainer>(), out IMediaWorkspaceModel addedWorkspace, out IEnumerable<IMediaFrameModel> addedFrames);

            if (restoredSession.CurrentMediaWorkspace is null)
                restoredSession.CurrentMediaWorkspace = restoredSession.OpenMediaWorkspaces.FirstOrDefault();

            return result;
        }

        /// <summary>
        /// The stored Guid is set before FromDto, and the session is pushed onto the recent list
        /// before restoring, so that push remains even if restoration throws. The swap then takes
        /// locks on that Guid and notifies subscribers before the saved-state check and hash
        /// update.
        /// </summary>
        private WorkspaceRestorationResult RestoreMediaSession(Guid sessionGuid, Guid patientGuid, MediaSessionDto sessionDto)
        {
            IMediaSessionModelInternal restoredSession = _sessionFactory.Invoke();
            // This must run before ReplaceCurrentMediaSession, because the lock requests there are
            // built from the session's Guid.
            OverrideGuid(restoredSession, sessionGuid);

            _mediaSessionPersistenceGateway.PushSessionOnTopOfRecentList(sessionGuid);

            try
            {
                WorkspaceRestorationResult workspaceRestorationResult = RestoreMediaSessionFromMetadata(patientGuid, sessionDto, restoredSession);

                if (ReplaceCurrentMediaSession(restoredSession, out IMediaSessionModel previousSession))
                    HandleSessionCleanUpAndNotification(previousSession, restoredSession);

                if(!_mediaSessionPersistenceGateway.IsSessionSaved(restoredSession))
                    _mediaSessionPersistenceGateway.UpdateSessionHash(restoredSession);

                return workspaceRestorationResult;
            }
            finally
            {
                // Runs even when restoration or the swap throws, releasing any write lock the swap
                // took.
                ConditionallyReduceToReadLock(restoredSession);
            }
        }

        /// <summary>
        /// Only the first call has an effect. With isDisposing false the event subscriptions stay
        /// in place, but the manager is still marked disposed.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (_isDisposed)
                return;

            if (isDisposing)
            {
                DeregisterFromEvents();
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Cache entries for the closed media are invalidated only when no frame in any open
        /// workspace of the current session still uses one of those Guids. Each frame is checked
        /// through both its root node Guid and its media root Guid. With no current session,
        /// nothing is invalidated.
        /// </summary>
        private void OnMediaFrameClosed(MediaFrameClosedEventArgs args)
        {
            if (CurrentMediaSession is null)
                return;

            if (CurrentMediaSession.OpenMediaWorkspaces.Any(workspace =>
                    workspace.MediaFrames.Any(media =>
                        args.MediaGuidsToRelease.Contains(((IIdentifyable)media.MediaRoot.RootNode).Guid)
                        || args.MediaGuidsToRelease.Contains(media.MediaRoot.Guid))))
            {
                return;
            }

            _mediaManager.InvalidateCache(args.MediaGuidsToRelease);
        }

        /// <summary>
        /// A viewset is dropped from the media cache only when no open workspace that is an
        /// IViewsetHost still contains a scan with its Guid. Workspaces of other types are not
        /// consulted.
        /// </summary>
        private void OnViewsetReadyToBeRemoved(ViewsetReadyToBeRemovedEventArgs args)
        {
            if (CurrentMediaSession is null)
                return;

            if (CurrentMediaSession.OpenMediaWorkspaces.OfType<IViewsetHost>()
                                                       .Any(workspace => workspace.DoesWorkspaceContainViewsetScan(args.ViewsetGuid)))
            {
                return;
            }

            List<Guid> viewsetScanGuids = new List<Guid>
            {
                args.ViewsetGuid
            };

            _mediaManager.InvalidateCache(viewsetScanGuids);
        }

        /// <summary>
        /// Workspace metadata is loaded by Guid from the persistence namespace and cast to
        /// MetaObject, and a non-null value of another type makes the cast throw. Frames are mapped
        /// the same way by MapToMediaFramePersistenceBag.
        /// </summary>
        private MediaWorkspacePersistenceBag MapToMediaWorkspacePersistenceBag(MediaWorkspaceDto workspaceDto)
        {
            return new MediaWorkspacePersistenceBag(workspaceDto,
                (MetaObject)_namespace.LoadMetadataFor(workspaceDto.Guid, typeof(MediaWorkspaceBase), typeof(MetaObject)),
                workspaceDto.MediaFrameDtos.Select(MapToMediaFramePersistenceBag).ToList());
        }

        private MediaFramePersistenceBag MapToMediaFramePersistenceBag(MediaFrameDto frameDto)
        {
            return new MediaFramePersistenceBag(frameDto,
                (MetaObject)_namespace.LoadMetadataFor(frameDto.Guid, typeof(MediaFrameBase), typeof(MetaObject)));
        }
    }
}
