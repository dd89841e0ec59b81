/*
 * Persists media sessions for patients: it lists session summaries, saves sessions as named,
 * copied or anonymous records, renames and deletes them, moves them to the top of the recent list,
 * and checks whether a model still matches its last save. Every change runs under a session lock
 * from ILocker, keyed by the session and patient Guids, and publishes a notification that carries
 * this machine's name. A save writes the session DTO through the data service, a rendered JPEG
 * preview through the chunk service, and workspace, frame and session-hash metadata into one
 * namespace. Copies get fresh Guids recorded in a shared CopiedSessionMap. Hash storage and lookup
 * translate the session Guid through that map, so IsSessionSaved and UpdateSessionHash depend on
 * the mappings made by earlier copies.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Data.Notifications.Dto.V1.Media;
using VelnoLin.Tools.Exceptions;
using MediaSessionsPersistenceChangedNotification = VelnoLin.Data.Notifications.Dto.V1.Media.MediaSessionsPersistenceChangedNotification;

#endregion

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Holds one CopiedSessionMap for the gateway's whole lifetime, so Guid mappings made by one
    /// copy operation still affect hash storage and lookup in later calls on the same instance.
    /// </summary>
    public sealed class MediaSessionPersistenceGateway : IMediaSessionPersistenceGateway
    {
        #region Constants

        /// <summary>
        /// Name resolved once in the constructor to the namespace that holds session hashes and
        /// workspace and frame metadata.
        /// </summary>
        public const string MediaSessionPersistenceNamespaceName = "FENTERIX.Internal.MediaSessionPersistence";

        #endregion

        #region Fields
        private readonly IMediaSessionDataService _mediaSessionDataService;
        private readonly IChunkService _chunkService;
        private readonly IRenderService _renderService;
        private readonly IImageRepoCacheController _imageRepoCacheController;
        private readonly ISecureMediaShare _mediaShare;
        private readonly ILocker _locker;
        private readonly INamespace _namespace;
        /// <summary>
        /// Keys are the Guids objects had before a copy, values are the new ones; Get is used to
        /// translate a Guid before hashes are stored or loaded, and Map and InverseMap drive
        /// dependency rewriting and its rollback.
        /// </summary>
        private readonly CopiedSessionMap _copiedSessionMap = new CopiedSessionMap();
        private readonly ILogger _logger;
        private readonly INotificationSendingManager _notificationSendingManager;

        #endregion

        /// <summary>
        /// Only stores dependencies; the metadata namespace and the logger are resolved here once
        /// instead of per call.
        /// </summary>
        public MediaSessionPersistenceGateway(IMediaSessionDataService mediaSessionDataService, IChunkService chunkService, IRenderService renderService,
            IImageRepoCacheController imageRepoCacheController, ISecureMediaShare mediaShare, ILocker locker, INamespaceRepository namespaceRepository,
            ILoggerService loggerService, INotificationSendingManager notificationSendingManager)
        {
            _mediaSessionDataService = mediaSessionDataService;
            _chunkService = chunkService;
            _renderService = renderService;
            _imageRepoCacheController = imageRepoCacheController;
            _mediaShare = mediaShare;
            _locker = locker;
            _namespace = namespaceRepository.GetNamespaceFor(MediaSessionPersistenceNamespaceName);
            _logger = loggerService.GetLogger(GetType());
            _notificationSendingManager = notificationSendingManager;
        }

        #region Other Methods
        /// <summary>
        /// Loads the patient's session DTOs synchronously and maps each one to a summary in a new
        /// list.
        /// </summary>
        public IReadOnlyCollection<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid, bool includeDeleted)
        {
            return _mediaSessionDataService.GetAllByPatientGuid(patientGuid, 0, 0, includeDeleted)
                .Select(mediaSessionDto => mediaSessionDto.ToSummary()).ToList();
        }

        /// <summary>
        /// Runs the blocking data-service query on the thread pool; mapping to summaries happens
        /// after the await.
        /// </summary>
        public async Task<IReadOnlyCollection<MediaSessionSummary>> GetSessionsForPatientAsync(Guid patientGuid, bool includeDeleted)
        {
            var result = await Task.Run(() => _mediaSessionDataService.GetAllByPatientGuid(patientGuid, 0, 0, includeDeleted));
            return result.Select(dto => dto.ToSummary()).ToList();
        }

        /// <summary>
        /// Sets the stored session's RecentListDate to the current local time, saves it and
        /// publishes a persistence change that does not affect available functionality.
        /// </summary>
        public void PushSessionOnTopOfRecentList(Guid sessionGuid)
        {
            _logger.DebugFormat(string.Format("Start pushing session with Guid '{0}' on top of recent list...", sessionGuid));
            _logger.DebugFormat(string.Format("Pushing session with Guid '{0}' on top of recent list.", sessionGuid));
            // Loaded before locking because the lock request needs the session's patient Guid.
            var sessionDto = _mediaSessionDataService.GetByGuid(sessionGuid);

            using (_locker.Acquire(new LockRequest(sessionGuid, LockLevel.Write, LockType.Session, sessionDto.PatientGuid)))
            {
                DoPushSessionOnTopOfRecentList(sessionDto);
                _mediaSessionDataService.Save(sessionDto);
                _logger.DebugFormat(string.Format("Finished pushing session with Guid '{0}' on top of recent list.", sessionGuid));
                NotifyAboutPersistanceChange(sessionDto.PatientGuid, sessionGuid, false);
                _logger.DebugFormat(string.Format("Finished performing notification about pushing session with Guid '{0}' on top of recent list.", sessionGuid));
            }
        }

        /// <summary>
        /// The title must not be null or whitespace and is stored as given, untrimmed. This
        /// publishes a title-change notification rather than a persistence-change one.
        /// </summary>
        public void RenameSession(Guid sessionGuid, string title)
        {
            Assertion.NotNullOrWhiteSpace(title, () => title);
            _logger.DebugFormat(string.Format("Start renaming session with Guid '{0}' to name '{1}'...", sessionGuid, title));
            _logger.Debug(string.Format("Renaming session with Guid '{0}' to name '{1}'.", sessionGuid, title));
            var mediaSession = _mediaSessionDataService.GetByGuid(sessionGuid);
            // Checked before locking because the lock request needs the stored patient Guid.
            if (mediaSession == null) throw new FenterixInvalidOperationException(string.Format("Session with Guid '{0}' not found.", sessionGuid));

            using (_locker.Acquire(new LockRequest(sessionGuid, LockLevel.Write, LockType.Session, mediaSession.PatientGuid)))
            {
                mediaSession.Title = title;
                _mediaSessionDataService.Save(mediaSession);
                _logger.Debug(string.Format("Finished renaming session with Guid '{0}' to name '{1}'.", sessionGuid, title));
                NotifyAboutTitleChange(mediaSession.PatientGuid, sessionGuid, mediaSession.Title);
                _logger.DebugFormat(string.Format("Finished performing notification about renaming session with Guid '{0}' to name '{1}'.", sessionGuid, title));
            }
        }

        /// <summary>
        /// Passes no current session, so DoDeleteSessionMetaData removes all workspace, frame and
        /// session metadata. Returns false when the Guid is not in the database.
        /// </summary>
        public bool DeleteSession(Guid sessionGuid)
        {
            return DoDeleteSession(sessionGuid, null);
        }

        /// <summary>
        /// Returns false when the session was never persisted or no hash is stored; otherwise
        /// recomputes the hash under a Read lock and compares it with the stored one.
        /// </summary>
        public bool IsSessionSaved(IMediaSessionModel session)
        {
            var sessionGuid = session.Guid;
            // Done before the persistence check, so a model that is not IMediaSessionModelInternal
            // throws even when it was never saved.
            var sessionModelInternal = AsInternal(session);
            if (!_mediaSessionDataService.IsSessionPersisted(sessionGuid)) return false;

            using (_locker.Acquire(new LockRequest(sessionGuid, LockLevel.Read, LockType.Session, session.PatientGuid)))
            {
                var persistables = GetPersistables(session);
                string newSerializationHash;
                try
                {
                    // Each object temporarily takes its mapped Guid, so the recomputed hash uses
                    // the same Guids the stored hash was computed with after a copy.
                    foreach (var sessionPersistenceAware in persistables)
                    {
                        sessionPersistenceAware.UpdateGuid(_copiedSessionMap.Get(sessionPersistenceAware.Guid));
                    }

                    newSerializationHash = ComputeSerializationHash(sessionModelInternal);
                }
                finally
                {
                    // Runs in finally so that even a failing hash computation leaves every object
                    // with its own Guid again.
                    foreach (var sessionPersistenceAware in persistables)
                    {
                        sessionPersistenceAware.ResetGuid();
                    }
                }

                // The hash is stored under the mapped session Guid, so the lookup goes through the
                // same map.
                var sessionHash = _namespace.TryLoadMetadataFor(_copiedSessionMap.Get(session.Guid), typeof(IMediaSessionModel), typeof(HashBag)) as HashBag;
                if (sessionHash == null)
                {
                    _logger.Warn(string.Format("Found a session with Guid '{0}' that has no HashBag persisted in the metadata storage.", sessionGuid));
                    return false;
                }

                // Plain string equality: any difference in the appended metadata text or in the
                // current workspace Guid makes this false.
                return newSerializationHash == sessionHash.ToString();
            }
        }

        /// <summary>
        /// Never copies, because saveAsCopy is false; the model is always written over its existing
        /// record.
        /// </summary>
        public void SaveSession(IMediaSessionModel session, IPatientModel patient, string title)
        {
            SaveSessionHandler(session, patient, title, false, false);
        }

        /// <summary>
        /// Copies only when SaveSessionHandler decides a copy is needed; otherwise this behaves
        /// like SaveSession.
        /// </summary>
        public void SaveSessionAs(IMediaSessionModel session, IPatientModel patient, string title, bool forceOverwrite)
        {
            SaveSessionHandler(session, patient, title, true, forceOverwrite);
        }

        /// <summary>
        /// Saves the model with an empty title, deletes the patient's other anonymous sessions that
        /// are not locked, and by default skips sessions without workspaces.
        /// </summary>
        public void SaveSessionAsAnonymous(IMediaSessionModel session, IPatientModel patient, bool saveEmptySessions)
        {
            Assertion.NotNull(session, () => session);
            Assertion.NotNull(patient, () => patient);

            var sessionGuid = session.Guid;
            var patientGuid = patient.Guid;

            _logger.Debug(string.Format("Start saving anonymous media session with Guid '{0}'...", sessionGuid));

            using (_locker.Acquire(new LockRequest(sessionGuid, LockLevel.Write, LockType.Session, patientGuid)))
            {
                _logger.Debug(string.Format("Saving anonymous media session with Guid {0}.", sessionGuid));
                // The check runs inside the lock, so a named model is rejected only after the lock
                // has been acquired; the using block then releases it.
                if (!string.IsNullOrWhiteSpace(session.Title))
                {
                    throw new FenterixInvalidOperationException("Cannot save a named session as an anonymous session.");
                }

                var sessionModelInternal = AsInternal(session);
                MediaSessionPersistenceBag copiedSession = null;
                // When this Guid is already stored as a named session, the model is copied under
                // new Guids so the anonymous save does not overwrite that named record.
                if (_mediaSessionDataService.IsNamedSessionPersisted(sessionGuid, true))
                {
                    string copiedSessionSerializationHash;
                    copiedSession = CreateCopyOfExistingSession(sessionModelInternal, patientGuid, out copiedSessionSerializationHash);
                    _logger.Debug(string.Format("SaveSessionAsAnonymous: Anonymous session with guid {0} was saved on another station as a named session. Creating a new anonymous session with guid {1}.", sessionGuid, copiedSession.Dto.Guid));
                }

                // Uses the copy's DTO when one was made; otherwise builds a fresh DTO from the
                // model.
                var sessionToPersist = copiedSession ?? sessionModelInternal.ToDto();
                sessionToPersist.Dto.PatientGuid = patientGuid;

                // Returns before clean-up and saving. Any copy made above has already given the
                // model new Guids and added map entries.
                if (!saveEmptySessions && !sessionToPersist.Workspaces.Any()) return;

                var anonymousSessionsOfPatient = _mediaSessionDataService.GetAnonymousSessionGuidsForPatient(patientGuid, sessionGuid, false);

                _logger.Debug("Try to clean-up existing anonymous sessions.");
                // Each deletion removes all metadata for that session. A LockException means the
                // session is in use elsewhere and it is left in place; any other exception ends
                // the save.
                foreach (var notNeededSessionGuid in anonymousSessionsOfPatient)
                    try
                    {
                        DoDeleteSession(notNeededSessionGuid, null);
                        _logger.Debug(string.Format("The not needed, anonymous sessions with Guid '{0}' has been deleted.", notNeededSessionGuid));
                    }
                    catch (LockException e)
                    {
                        _logger.Debug(string.Format("The anonymous sessions with Guid '{0}' is still in use and has not been deleted.", notNeededSessionGuid), e);
                    }
                _logger.Debug("Finished clean-up of existing anonymous sessions.");

                // Computed after any copy, so the hash reflects the model's current Guids.
                var sessionSerializationHash = ComputeSerializationHash(sessionModelInternal);
                // An empty title keeps the stored record and the model anonymous.
                DoSaveSession(sessionModelInternal, sessionSerializationHash, sessionToPersist, string.Empty);
                _logger.Debug(string.Format("Finished saving anonymous media session with Guid '{0}'.", sessionGuid));
                NotifyAboutPersistanceChange(patientGuid, sessionGuid, false);
                _logger.Debug(string.Format("Finished performing notification about saving anonymous media session with Guid '{0}'.", sessionGuid));
            }
        }

        /// <summary>
        /// The token can only stop the task before it starts; a null result from the data service
        /// gives a null summary.
        /// </summary>
        public Task<MediaSessionSummary> TryGetLastSessionAsync(Guid patientGuid, bool includeDeleted = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(
                () =>
                {
                    var result = _mediaSessionDataService.TryGetLastSession(patientGuid, includeDeleted);
                    return result?.ToSummary();
                }, cancellationToken);
        }

        /// <summary>
        /// Recomputes the hash and stores it under the mapped session Guid without writing the DTO,
        /// so IsSessionSaved returns true until the model changes.
        /// </summary>
        public void UpdateSessionHash(IMediaSessionModel session)
        {
            var sessionGuid = session.Guid;
            _logger.Debug(string.Format("Start updating session hash for session with Guid '{0}'...", sessionGuid));
            using (_locker.Acquire(new LockRequest(sessionGuid, LockLevel.Write, LockType.Session, session.PatientGuid)))
            {
                _logger.Debug(string.Format("Updating session hash for session with Guid '{0}'", sessionGuid));
                var sessionModelInternal = AsInternal(session);
                var sessionHash = ComputeSerializationHash(sessionModelInternal);
                _namespace.StoreMetadataFor(new HashBag(sessionHash), typeof(IMediaSessionModel), _copiedSessionMap.Get(sessionModelInternal.Guid));
                _logger.Debug(string.Format("Finished updating session hash for session with Guid '{0}'", sessionGuid));
            }
        }

        #endregion

        /// <summary>
        /// Accepts object but requires a MediaSessionDto; the timestamp is local time.
        /// </summary>
        private static void DoPushSessionOnTopOfRecentList(object session)
        {
            ((MediaSessionDto)session).RecentListDate = DateTime.Now;
        }

        /// <summary>
        /// Models that are not ISessionPersistenceAware yield an empty list, so every Guid
        /// remapping loop becomes a no-op for them.
        /// </summary>
        private static List<ISessionPersistenceAware> GetPersistables(object sessionModel)
        {
            return (sessionModel as ISessionPersistenceAware)?.GetPersistenceObjects().ToList() ?? new List<ISessionPersistenceAware>();
        }

        /// <summary>
        /// Builds a full DTO only to concatenate metadata hashes. All workspace metadata comes
        /// first, then every frame's metadata across workspaces, then the current workspace Guid.
        /// For workspaces W1{F1,F2} and W2{F3}, the order is W1, W2, F1, F2, F3, then the Guid, so
        /// reordering changes the hash.
        /// </summary>
        private static string ComputeSerializationHash(object session)
        {
            var sessionToPersist = ((IMediaSessionModelInternal)session).ToDto();
            var allMetadata =
              sessionToPersist.Workspaces.Select(mediaWorkspacePersistenceBag => mediaWorkspacePersistenceBag.Metadata)
                  .Concat(sessionToPersist.Workspaces.SelectMany(
                      mediaWorkspacePersistenceBag => mediaWorkspacePersistenceBag.Frames).Select(
                          mediaFramePersistenceBag => mediaFramePersistenceBag.Metadata)).ToList();

            var sb = new StringBuilder();
            foreach (var metaObject in allMetadata)
                metaObject.AppendHash(sb);
            // Including the current workspace Guid means switching workspaces alone counts as an
            // unsaved change.
            sb.Append(sessionToPersist.Dto.CurrentMediaWorkspaceGuid);
            return sb.ToString();
        }

        private static IMediaSessionModelInternal AsInternal(object sessionModel)
        {
            // Every public entry point depends on this cast. Any other IMediaSessionModel
            // implementation fails here with an FenterixInvalidOperationException.
            return (sessionModel as IMediaSessionModelInternal) ?? throw new FenterixInvalidOperationException("The given session must implement IMediaSessionModelInternal.");
        }

        /// <summary>
        /// Returns false without locking when the session is not in the database. Otherwise it
        /// deletes the metadata, then the database record, then any preview chunk, and publishes a
        /// persistence change.
        /// </summary>
        private bool DoDeleteSession(Guid sessionGuid, IMediaSessionModel currentSession)
        {
            _logger.Debug(string.Format("Start deleting session with Guid '{0}'...", sessionGuid));
            var sessionDto = _mediaSessionDataService.GetByGuid(sessionGuid);
            if (sessionDto == null)
            {
                _logger.Debug(string.Format("Session with Guid '{0}' cannot be deleted because it is not present in the database.", sessionGuid));
                return false;
            }

            // Deletion takes the Exclusive lock level, which is distinct from the Write level used
            // for saves and renames.
            using (_locker.Acquire(new LockRequest(sessionGuid, LockLevel.Exclusive, LockType.Session, sessionDto.PatientGuid)))
            {
                _logger.Debug(string.Format("Deleting session with Guid '{0}'.", sessionGuid));
                // Metadata goes before the database record; the preview file is deleted only when
                // the DTO names one.
                DoDeleteSessionMetaData(sessionDto, currentSession);
                _mediaSessionDataService.Delete(sessionDto.Key);
                if (!string.IsNullOrWhiteSpace(sessionDto.PreviewFile))
                {
                    _chunkService.Delete(sessionDto.PreviewFile);
                }

                _logger.Debug(string.Format("Finished deleting session with Guid '{0}'.", sessionGuid));
                NotifyAboutPersistanceChange(sessionDto.PatientGuid, sessionGuid, false);
                _logger.DebugFormat(string.Format("Finished performing notification about deleting session with Guid '{0}'.", sessionGuid));
            }

            return true;
        }

        /// <summary>
        /// Deletes metadata for every stored workspace and frame whose Guid is not open in the
        /// current session. Example: stored W1{F1,F2} and W2{F3} with W1{F1} open deletes F2, F3
        /// and W2. With a null current session both keep-lists are empty, so everything is deleted,
        /// including the session's own metadata; every caller here passes null.
        /// </summary>
        private void DoDeleteSessionMetaData(MediaSessionDto databaseSessionState, IMediaSessionModel currentSessionState)
        {
            var mediaWorkspacesNotNeeded = currentSessionState?.OpenMediaWorkspaces.Select(mediaWorkspace => mediaWorkspace.Guid).ToList() ?? new List<Guid>();
            var mediaFramesNotNeeded = currentSessionState?.OpenMediaWorkspaces.SelectMany(mediaWorkspace => mediaWorkspace.MediaFrames).Select(mediaFrame => mediaFrame.Guid).ToList() ?? new List<Guid>();
            var uncPath = _mediaShare.UncPath;

            // Delete all workspace meta data that are no longer needed
            foreach (var mediaWorkspaceDto in databaseSessionState.MediaWorkspaceDtos)
            {
                foreach (var mediaFrameDto in mediaWorkspaceDto.MediaFrameDtos)
                {
                    // Frames are checked one by one before the workspace is skipped, so a kept
                    // workspace can still lose metadata for frames no longer open.
                    if (mediaFramesNotNeeded.Contains(mediaFrameDto.Guid)) continue;
                    _namespace.DeleteMetadata(mediaFrameDto.Guid, uncPath);
                }

                if (mediaWorkspacesNotNeeded.Contains(mediaWorkspaceDto.Guid)) continue;
                _namespace.DeleteMetadata(mediaWorkspaceDto.Guid, uncPath);
            }

            if (currentSessionState == null)
            {
                _namespace.DeleteMetadata(databaseSessionState.Guid, uncPath);
            }
        }

        /// <summary>
        /// The title must not be blank, and a copy is made only when saveAsCopy is set and the
        /// model is anonymous with a lock held by this owner, or named with a different trimmed
        /// title. Example: named "Knee" with " Hip " copies; with "Knee " it overwrites. The
        /// untrimmed title is what gets stored.
        /// </summary>
        private void SaveSessionHandler(IMediaSessionModel session, IIdentifyable patient, string newSessionTitle, bool saveAsCopy, bool forceOverwriteIfExists)
        {
            Assertion.NotNull(session, () => session);
            Assertion.NotNull(patient, () => patient);
            Assertion.NotNullOrWhiteSpace(newSessionTitle, () => newSessionTitle);

            var sessionGuid = session.Guid;
            var patientGuid = patient.Guid;

            _logger.Debug(string.Format("Saving named session with Guid '{0}' and name '{1}'.", sessionGuid, newSessionTitle));

            using (_locker.Acquire(new LockRequest(sessionGuid, LockLevel.Write, LockType.Session, patientGuid)))
            {
                var sessionModelInternal = AsInternal(session);
                // Queries this owner's locks on the session after the Write lock above has been
                // acquired.
                var heldLocks = _locker.GetHeldLocks(new List<Guid> { sessionGuid }, LockOwnerScope.Mine);
                var isLockedAnonymousSession = session.IsAnonymous && heldLocks.Any();
                var trimmedTitle = newSessionTitle?.Trim() ?? string.Empty;
                var createCopy = isLockedAnonymousSession || (!session.IsAnonymous && session.Title != trimmedTitle);

                MediaSessionPersistenceBag sessionToPersist;
                string sessionSerializationHash;
                if (createCopy && saveAsCopy)
                {
                    sessionToPersist = CreateCopyOfExistingSession(sessionModelInternal, patientGuid, out sessionSerializationHash);
                    // After copying, an existing session of this patient with the same title is
                    // deleted through the public DeleteSession. Guid.Empty means none was found.
                    if (forceOverwriteIfExists)
                    {
                        var existingSessionGuid = _mediaSessionDataService.TryGetSessionGuidForPatient(patientGuid, newSessionTitle, true);
                        if (existingSessionGuid != Guid.Empty)
                        {
                            DeleteSession(existingSessionGuid);
                        }
                    }
                }
                else
                {
                    sessionToPersist = CreateNewOrOverwriteExistingSession(sessionModelInternal, patientGuid, out sessionSerializationHash);
                }

                DoSaveSession(sessionModelInternal, sessionSerializationHash, sessionToPersist, newSessionTitle);
                _logger.Debug(string.Format("Finished saving session with Guid '{0}' and name '{1}'.", sessionGuid, newSessionTitle));

                // For a copy the notification names the persisted DTO's Guid, which is the new
                // one; returning here publishes only one notification.
                if (saveAsCopy)
                {
                    NotifyAboutPersistanceChange(patientGuid, sessionToPersist.Dto.Guid, true);
                    _logger.DebugFormat(string.Format("Finished performing notification about saving session with Guid '{0}' and name '{1}'.", sessionToPersist.Dto.Guid, newSessionTitle));
                    return;
                }

                NotifyAboutPersistanceChange(patientGuid, sessionGuid, true);
                _logger.DebugFormat(string.Format("Finished performing notification about saving session with Guid '{0}' and name '{1}'.", sessionGuid, newSessionTitle));
            }
        }

        /// <summary>
        /// Gives every persistence-aware object a new Guid and cleared key, records old-to-new
        /// pairs, rewrites cross-references, then returns a DTO for the patient with a shared
        /// creation time. On failure it reverts references, Guids, keys and map entries before
        /// rethrowing.
        /// </summary>
        private MediaSessionPersistenceBag CreateCopyOfExistingSession(IMediaSessionModelInternal sessionModelInternal, Guid patientGuid, out string sessionSerializationHash)
        {
            _logger.Debug(string.Format("Saving session with Guid '{0}': Create a copy.", sessionModelInternal.Guid));
            var sessionPersistenceAware = GetPersistables(sessionModelInternal);
            try
            {
                foreach (var sessionPersistenceAwareThing in sessionPersistenceAware)
                {
                    var newGuid = Guid.NewGuid();
                    sessionPersistenceAwareThing.ClearKey();
                    // Added before UpdateGuid, so the map key is the object's original Guid.
                    _copiedSessionMap.Add(sessionPersistenceAwareThing.Guid, newGuid);
                    sessionPersistenceAwareThing.UpdateGuid(newGuid);
                }

                // A separate pass, because references can be rewritten only after every object's
                // new Guid is in the map.
                foreach (var sessionPersistenceAwareThing in sessionPersistenceAware)
                {
                    sessionPersistenceAwareThing.UpdateDependencies(_copiedSessionMap.Map);
                }

                sessionSerializationHash = ComputeSerializationHash(sessionModelInternal);

                var sessionToPersist = sessionModelInternal.ToDto();
                sessionToPersist.Dto.PatientGuid = patientGuid;
                // Resets the session DTO's key together with the ClearKey calls above.
                sessionToPersist.Dto.Key = 0;
                // One timestamp for the session and its workspaces; DoSaveSession then sees it
                // differs from the model's and updates the model.
                var creationTimeStamp = DateTime.Now;
                sessionToPersist.Dto.CreationTimeStamp = creationTimeStamp;

                foreach (var mediaWorkspacePersistenceBag in sessionToPersist.Workspaces)
                {
                    mediaWorkspacePersistenceBag.Dto.CreationTimeStamp = creationTimeStamp;
                }

                return sessionToPersist;
            }
            catch (Exception)
            {
                // References are reverted with the inverse map while the objects still carry their
                // new Guids.
                foreach (var sessionPersistenceAwareThing in sessionPersistenceAware)
                {
                    sessionPersistenceAwareThing.UpdateDependencies(_copiedSessionMap.InverseMap);
                }

                foreach (var sessionPersistenceAwareThing in sessionPersistenceAware)
                {
                    sessionPersistenceAwareThing.ResetGuid();
                    sessionPersistenceAwareThing.ResetKey();
                    // Runs after ResetGuid, so the original Guid is removed, matching the key used
                    // in Add.
                    _copiedSessionMap.Remove(sessionPersistenceAwareThing.Guid);
                }
                throw;
            }
        }

        /// <summary>
        /// Keeps the model's Guids and keys, so saving writes over the existing record; only the
        /// patient Guid is set.
        /// </summary>
        private MediaSessionPersistenceBag CreateNewOrOverwriteExistingSession(IMediaSessionModelInternal sessionModelInternal, Guid patientGuid, out string sessionSerializationHash)
        {
            _logger.Debug(string.Format("Saving session with Guid '{0}': Save a new session or overwrite existing (no copy).", sessionModelInternal.Guid));

            sessionSerializationHash = ComputeSerializationHash(sessionModelInternal);
            var sessionToPersist = sessionModelInternal.ToDto();
            sessionToPersist.Dto.PatientGuid = patientGuid;
            return sessionToPersist;
        }

        /// <summary>
        /// Writes the preview first, then updates the DTO and model fields and the session hash,
        /// saves the DTO and copies the returned keys back into the model. Workspace and frame
        /// metadata are stored last, keyed by their current, possibly new, Guids.
        /// </summary>
        private void DoSaveSession(IMediaSessionModelInternal mediaSessionModelInternal, string sessionSerializationHash, MediaSessionPersistenceBag sessionToPersist, string title)
        {
            _logger.Debug($"DoSave media session model with Guid {mediaSessionModelInternal.Guid}.");

            // Save session preview
            var previewRendering = RenderSessionPreview(mediaSessionModelInternal);
            try
            {
                _chunkService.Save(sessionToPersist.Dto.PreviewFile, previewRendering);
            }
            finally
            {
                // Disposed even when the chunk save throws; the null check covers a render that
                // returned nothing.
                previewRendering?.Dispose();
            }

            // Invalidates the cached preview so the image just written is shown rather than the
            // old one.
            _imageRepoCacheController.InvalidatePreviewImage(sessionToPersist.Dto.PreviewFile);

            DoPushSessionOnTopOfRecentList(sessionToPersist.Dto);

            mediaSessionModelInternal.UpdateTitle(title);

            if (sessionToPersist.Dto.CreationTimeStamp != mediaSessionModelInternal.CreationTimeStamp)
            {
                mediaSessionModelInternal.UpdateCreationTimeStamp(sessionToPersist.Dto.CreationTimeStamp);
            }

            // LastModified equals the RecentListDate set just above, so both hold the same
            // instant.
            sessionToPersist.Dto.LastModified = sessionToPersist.Dto.RecentListDate;
            sessionToPersist.Dto.Title = title;

            // Stored under the mapped session Guid, the same key IsSessionSaved and
            // UpdateSessionHash use.
            _namespace.StoreMetadataFor(new HashBag(sessionSerializationHash), typeof(IMediaSessionModel), _copiedSessionMap.Get(mediaSessionModelInternal.Guid));

            // The data service returns the stored record; its keys are written back to the DTO and
            // the model.
            var result = _mediaSessionDataService.Save(sessionToPersist.Dto);
            sessionToPersist.Dto.Key = result.Key;
            ((ISessionPersistenceAware)mediaSessionModelInternal).UpdateKey(result.Key);

            foreach (var mediaWorkspaceModel in mediaSessionModelInternal.OpenMediaWorkspaces)
            {
                // Saved workspaces and frames are matched by Guid, not position; a missing one is
                // logged and its key is left unchanged.
                var mediaWorkspaceDto = result.MediaWorkspaceDtos.FirstOrDefault(workspaceDto => workspaceDto.Guid == mediaWorkspaceModel.Guid);
                if (mediaWorkspaceDto == null)
                {
                    _logger.Warn(string.Format("DoSaveSession: saved workspace {0} not found!", mediaWorkspaceModel.Guid));
                    continue;
                }

                ((ISessionPersistenceAware)mediaWorkspaceModel).UpdateKey(mediaWorkspaceDto.Key);
                foreach (var mediaFrameModel in mediaWorkspaceModel.MediaFrames)
                {
                    var mediaFrameDto = mediaWorkspaceDto.MediaFrameDtos.FirstOrDefault(frameDto => frameDto.Guid == mediaFrameModel.Guid);
                    if (mediaFrameDto == null)
                    {
                        _logger.Warn(string.Format("DoSaveSession: saved mediaframe {0} not found!", mediaFrameModel.Guid));
                        continue;
                    }

                    ((ISessionPersistenceAware)mediaFrameModel).UpdateKey(mediaFrameDto.Key);
                }
            }

            // Save the meta data for every media part of a media session
            foreach (var mediaWorkspacePersistenceBag in sessionToPersist.Workspaces)
            {
                _namespace.StoreMetadataFor(mediaWorkspacePersistenceBag.Metadata, typeof(MediaWorkspaceBase), mediaWorkspacePersistenceBag.Guid);
                foreach (var frame in mediaWorkspacePersistenceBag.Frames)
                {
                    _namespace.StoreMetadataFor(frame.Metadata, typeof(MediaFrameBase), frame.Guid);
                }
            }
        }

        /// <summary>
        /// Renders a 1024x1024 JPEG of the current workspace. When there is none, or the render
        /// service cannot render it, a black rectangle of the same size is measured, arranged and
        /// rendered instead. The caller disposes the stream.
        /// </summary>
        private Stream RenderSessionPreview(IMediaSessionModel session)
        {
            var thumbnailSize = new Size(1024, 1024);
            object currentWorkspaceContent = session.CurrentMediaWorkspace;
            if (currentWorkspaceContent == null || !_renderService.CanRender(currentWorkspaceContent))
            {
                var placeholder = new System.Windows.Shapes.Rectangle
                {
                    Fill = Brushes.Black
                };

                placeholder.Measure(thumbnailSize);
                placeholder.Arrange(new Rect(thumbnailSize));
                currentWorkspaceContent = placeholder;
            }

            return _renderService.Render(currentWorkspaceContent, thumbnailSize).ToJpgStream();
        }

        /// <summary>
        /// Limits the scope to this notification type and passes the patient Guid.
        /// affectsAvailableFunctionality is true only for named saves. The publish task is not
        /// awaited, so this returns before publishing completes.
        /// </summary>
        private void NotifyAboutPersistanceChange(Guid patientGuid, Guid sessionGuid, bool affectsAvailableFunctionality)
        {
            var mediaSessionModified = new MediaSessionsPersistenceChangedNotification(patientGuid, sessionGuid, Environment.MachineName, affectsAvailableFunctionality);
            using (new NotificationScope(NotificationScopeSelection.Include, new[] { typeof(MediaSessionsPersistenceChangedNotification) }))
            {
                _notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(mediaSessionModified, patientGuid), default(CancellationToken));
            }
        }

        /// <summary>
        /// Same publishing pattern as NotifyAboutPersistanceChange, but carries the new title
        /// instead of a functionality flag.
        /// </summary>
        private void NotifyAboutTitleChange(Guid patientGuid, Guid sessionGuid, string newSessionTitle)
        {
            var changedTitle = new MediaSessionTitleChangedNotification(Environment.MachineName, patientGuid, sessionGuid, newSessionTitle);

            using (new NotificationScope(NotificationScopeSelection.Include, new[] { typeof(MediaSessionTitleChangedNotification) }))
            {
                _notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(changedTitle, patientGuid), default(CancellationToken));
            }
        }
    }
}
