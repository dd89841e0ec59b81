using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Notifications.Dto.V1;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Progress;
using System.Collections.Generic;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Resources;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using PatientRegistrationChangedEvent = VelnoLin.Business.PatientManagement.Contracts.Events.PatientRegistrationChangedEvent;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Provides all media-related functions that are necessary for the viewer.
    /// </summary>
    public sealed partial class MediaManager : IMediaManager, IMediaManagerInternal, IDisposable
    {
        /// <summary>
        /// Updates the IsHidden- and IsDeleted-state of cached media.
        /// </summary>
        /// <param name="state"> The Guids of the media that were hidden on other stations. </param>
        private void UpdateIsHiddenOrDeletedStateOfCachedMedia(object state)
        {
            // The state arrives as object because it is passed through the Task constructor;
            // anything other than a Guid sequence is ignored.
            var guids = state as IEnumerable<Guid>;

            if (guids == null)
            {
                return;
            }

            foreach (Guid g in guids)
            {
                // Each medium is handled in its own try block, so one failing lookup is logged and
                // the remaining Guids are still processed.
                try
                {
                    MediaBase.MediaBaseModel media;

                    // Only the cache lookup is done under the lock; the data service call and the
                    // flag updates below run outside it, so the lock is never held during database
                    // access.
                    lock (_lock)
                    {
                        media = this._cachingStrategy.TryGetCachedModel(g) as MediaBase.MediaBaseModel;
                    }

                    // media == null => medium was not in cache 
                    // => Changes are in DB.
                    if (media == null)
                    {
                        continue;
                    }

                    // Reloads the stored record to read the current IsHidden and IsDeleted values
                    // written by the other station.
                    var m = this._mediaBaseDataService.GetByGuid(g);
                    if (m == null)
                    {
                        // A medium that is cached but no longer found in the data service keeps
                        // its cached flags unchanged.
                        continue;
                    }

                    // Each flag is assigned only when it differs, so a medium whose flags already
                    // match is not written to.
                    if (m.IsHidden != media.IsHidden)
                    {
                        media.IsHidden = m.IsHidden;
                    }

                    if (m.IsDeleted != media.IsDeleted)
                    {
                        media.IsDeleted = m.IsDeleted;
                    }
                }
                catch (Exception ex)
                {
                    this._logger.Warn(string.Format("An unexpected error occurred, while performing an update on the IsHidden-state of the cached medium with Guid '{0}'.", g), ex);
                }
            }
        }

        /// <summary>
        /// Resets all cached media.
        /// </summary>
        private void ResetCache()
        {
            lock (_lock)
            {
                _cachingStrategy.RemoveAll();
            }
        }

        /// <summary>
        /// Registers at notifications and events.
        /// </summary>
        private void RegisterAtNotificationsAndEvents()
        {
            _logger.Debug("Registering at notifications and events.");
            // The handler runs on the publisher thread, so it executes synchronously inside
            // whatever thread raises the patient registration change.
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(HandlePatientRegistrationChanged, FenterixThreadOption.PublisherThread);

            _logger.Debug("Registered at notifications and events.");
        }

        /// <summary>
        /// The patient related subscriptions will be completely re-subscribed and are, therefore, disposable.
        /// </summary>
        private async Task RegisterForPatientRelatedNotificationsAndEventsAsync(IPatientModel currentPatient)
        {
            await SubscribeEventsForCurrentPatient(currentPatient).ConfigureAwait(false);
        }

        /// <summary>
        /// Will be called from other stations, has to handle the event of another station.
        /// </summary>
        /// <param name="anatomicRegionChangedEventArgs"> The argument for the event that is sent, if anatomic region/s change(-s) on another station. </param>
        public void OnExternalAnatomicRegionChanged(AnatomicRegionChangedEventArgs anatomicRegionChangedEventArgs)
        {
            // No need to call the assertion, because we compare directly with an empty Guid!

            IMediaBaseModel medium = null;

            // A null argument or an empty media Guid is ignored instead of being looked up in the
            // cache.
            if (anatomicRegionChangedEventArgs == null || anatomicRegionChangedEventArgs.MediaGuid == Guid.Empty)
            {
                return;
            }

            // Only the cache lookup is guarded; the regions are assigned to the returned model
            // after the lock is released.
            lock (_lock)
            {
                medium = _cachingStrategy.TryGetCachedModel(anatomicRegionChangedEventArgs.MediaGuid);
            }

            // A medium that is not cached has nothing to update; the change from the other station
            // reaches this station when the medium is next loaded.
            if (medium == null)
            {
                return;
            }

            medium.UpdateAnatomicRegions(anatomicRegionChangedEventArgs.AnatomicRegions);
        }

        #region UserManagement Event Handlers

        /// <summary>
        /// Handles the MediaDeletedArgument event.
        /// 
        /// So this handler will be called, when a medium will been deleted / hidden on
        /// another station than this station.
        /// 
        /// To keep caches up to date, the this event handler will need to set the
        /// IsHidden - property of the corresponding medium in the cache to true.
        /// </summary>
        /// <param name="mediaDeleteArgs"> The event argument sent. It contains all media, that were hidden (and are not available
        ///                                anymore in viewer). </param>
        /// 
        private void OnMediaDeletedEventReceived(MediaDeletedArgument mediaDeleteArgs)
        {
            // Events this station sent itself are skipped, because the local cache was already
            // updated when the medium was deleted here.
            if (mediaDeleteArgs.WasSentFromAnotherClient is false)
            {
                return;
            }

            OnMediaHiddenOrDeletedOnOtherStation(mediaDeleteArgs.MediaGuids);
        }

        /// <summary>
        /// Handles the MediaHideArgument event.
        /// 
        /// So this handler will be called, when a medium will been hidden on
        /// another station than this station.
        /// 
        /// To keep caches up to date, the this event handler will need to set the
        /// IsHidden - property of the corresponding medium in the cache to true.
        /// </summary>
        /// <param name="hideEventArg"> The event argument sent. It contains all media, that were hidden (and are not available
        ///                             anymore in viewer). </param>
        /// 
        private void OnMediaHideEventReceived(MediaEventArgument hideEventArg)
        {
            // Events this station sent itself are skipped, because the local cache was already
            // updated when the medium was hidden here.
            if (hideEventArg.WasSentFromAnotherClient is false)
            {
                return;
            }

            OnMediaHiddenOrDeletedOnOtherStation(hideEventArg.MediaGuids);
        }

        private void OnMediaHiddenOrDeletedOnOtherStation(IList<Guid> mediaGuids)
        {
            // A null or empty list starts no background task.
            if (mediaGuids.IsNullOrEmpty())
            {
                return;
            }

            // Runs on a new task so the event publisher is not held up while each medium is
            // reloaded from the data service one by one.
            var task = new Task(UpdateIsHiddenOrDeletedStateOfCachedMedia, mediaGuids);

            task.Start();
        }
        #endregion // UserManagement Event Handlers

        /// <summary>
        /// Creates back-up snapshots of locally imported media,
        /// that are going to replace existing back-up snapshots.
        /// </summary>
        public void OnMediaImported_CreateSnapshotIfNecessary(bool mediaWereImportedOnOtherStation, IList<Guid> importedMediaGuids)
        {
            // Snapshots are created only for media imported on this station; imports from other
            // stations return at once.
            if (mediaWereImportedOnOtherStation)
            {
                return;
            }

            // The snapshot lock serializes snapshot creation across concurrent imports; it is
            // separate from the cache lock.
            lock (_snapshotLock)
            {
                foreach (Guid guid in importedMediaGuids)
                {
                    // Every Guid is expected to resolve to a medium, since the result is used
                    // without a null check.
                    GetMediaModel<IMediaBaseModel>(guid).CreateSnapshotIfNecessary();
                }
            }
        }

        /// <summary>
        /// Clears cached media.
        /// </summary>
        /// <param name="onlyUnlocked"> If set to <c>true</c> only unlocked media will be removed from the cache. </param>
        public void ClearCache(bool onlyUnlocked = false)
        {
            // The cache is cleared under the same lock as loading, so a tree is never removed
            // halfway through being cached.
            lock (_lock)
            {
                // Removing only unlocked media keeps media that hold a lock in the cache.
                if (onlyUnlocked)
                {
                    _cachingStrategy.RemoveUnlocked();
                    return;
                }

                _cachingStrategy.RemoveAll();
            }
        }

        /// <summary>
        /// Deregisters from notifications and events.
        /// </summary>
        private void DeregisterFromNotificationsAndEvents()
        {
            _logger.Debug("De-registering from notifications and events.");
            // Unsubscribes the same handler that RegisterAtNotificationsAndEvents subscribed.
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Unsubscribe(HandlePatientRegistrationChanged);
            _logger.Debug("De-registered from notifications and events.");
        }

        /// <summary>
        /// Deregisters from patient related notifications and events asynchronously.
        /// </summary>
        private async Task DeregisterFromPatientRelatedNotificationsAndEventsAsync(IPatientModel previousPatient)
        {
            await UnsubscribeFromCurrentPatientEvents(previousPatient).ConfigureAwait(false);
        }

        private void Dispose(bool disposing)
        {
            // Guards against running the teardown twice, which would unsubscribe again and dispose
            // subscriptions that are already null.
            if (_isDisposed)
            {
                return;
            }

            DeregisterFromNotificationsAndEvents();

            // Disposes the patient related subscriptions before clearing the field, so they stop
            // receiving events before the manager is marked disposed.
            _patientRelatedSubscriptions.Dispose();
            _patientRelatedSubscriptions = null;
            _isDisposed = true;
        }

        IMediaBaseModelRoot IMediaManagerInternal.GetModelRootMediaModel(Guid mediaGuid)
        {
            return GetMediaModel<IMediaBaseModel>(mediaGuid).RootNode;
        }

        IMediaBaseModel IMediaManagerInternal.GetModelMediaModel(MediaBaseDto mediaBaseDto)
        {
            return this.GetMediaModel<IMediaBaseModel>(mediaBaseDto.Guid);
        }

        IEnumerable<MediaBaseDto> IMediaManagerInternal.GetChildren(MediaBaseDto mediaBaseDto)
        {
            return GetAllChildrenOfRoot(mediaBaseDto.Guid);
        }

        /// <summary>
        /// Gets the medium lock request.
        /// </summary>
        /// <param name="level"> The level. </param>
        /// <param name="medium"> The medium. </param>
        internal static LockRequest GetMediaBaseLockRequest(LockLevel level, IMediaBaseModel medium)
        {
            // The lock is keyed by the medium Guid and scoped to the patient of its root node, so
            // the medium must be attached to a root that has a patient.
            return new LockRequest(medium.Guid, level, LockType.Media, medium.RootNode.Patient.Guid);
        }

        private void LoadSubtree(IMediaBaseModelRoot medium)
        {
            GetSubtree(medium, GetRoot);
        }
    }
}
