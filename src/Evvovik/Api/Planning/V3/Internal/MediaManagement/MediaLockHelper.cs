/*
 * Locks media models at the locking service and shares each lock among local callers. Lock
 * requests leases for a model and all its descendants once per root GUID. Later Lock calls for the
 * same GUID only add a holder, and every caller gets its own one-shot release. When the last
 * holder releases, the leases are returned and the bookkeeping entries are removed. The lock
 * manager's locking-out event is mapped to MediaDeprived for any GUID covered by a held lock.
 * Dispose unlocks everything that is still held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Services.LockingService.Contracts.Client;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Runtime.Media;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class MediaLockHelper : IDisposable
    {
        private readonly ILockManager _lockManager;
        private bool _isDisposed;

        /// <summary>
        /// The successful lock results, used to test whether a deprived resource belongs to any
        /// lock held here.
        /// </summary>
        private readonly List<AggregatedMediaLocks> _aggregatedMediaLocks = new List<AggregatedMediaLocks>();
        /// <summary>
        /// Keyed by the root model's GUID only. Descendant GUIDs appear solely in the matching
        /// AggregatedMediaLocks entry.
        /// </summary>
        private readonly Dictionary<Guid, MediaLock> _lockedMediaModels = new Dictionary<Guid, MediaLock>();

        public MediaLockHelper(ILockManager lockManager)
        {
            _lockManager = lockManager;
            // This subscription is removed in Dispose.
            _lockManager.HandleLockingOut += LockManagerOnHandleLockingOut;
        }

        public event Action<DeprivedLock> MediaDeprived;
        public event Action<IMediaBaseModel> MediaLocked;
        public event Action<IMediaBaseModel> MediaReleased;

        public Action Lock(IMediaBaseModel mediaBaseModel)
        {
            lock (_lockedMediaModels)
            {
                // Locking a model that is already locked shares its existing lock: each caller gets
                // its own release, and the lock goes only when the last of them releases it.
                if (_lockedMediaModels.ContainsKey(mediaBaseModel.Guid))
                    return Hold(_lockedMediaModels[mediaBaseModel.Guid]);

                // The locking service is called while the dictionary monitor is held, so
                // concurrent Lock calls for the same model cannot both request leases.
                var lockResult = TryLockMedia(mediaBaseModel);
                if (!lockResult.Success)
                    throw new MediaLockedException($"The media with guid {mediaBaseModel.Guid} is already locked at another station.");

                // The shared release: it returns the leases, removes both bookkeeping entries and
                // raises MediaReleased. If the entry is already gone, it does nothing.
                Action unlock = () =>
                {
                    lock (_lockedMediaModels)
                    {
                        if (!_lockedMediaModels.ContainsKey(mediaBaseModel.Guid))
                            return;

                        _lockManager.ReleaseLocks(lockResult.Leases);
                        _lockedMediaModels.Remove(mediaBaseModel.Guid);
                        // Removal is by reference, so this drops exactly this attempt's result
                        // even if another entry holds the same GUIDs.
                        _aggregatedMediaLocks.Remove(lockResult);

                        MediaReleased?.Invoke(mediaBaseModel);
                    }
                };

                var mediaLock = new MediaLock(mediaBaseModel, unlock);
                _lockedMediaModels.Add(mediaBaseModel.Guid, mediaLock);
                _aggregatedMediaLocks.Add(lockResult);

                // MediaLocked and MediaReleased are raised while the monitor is held, so their
                // handlers run under the lock.
                MediaLocked?.Invoke(mediaBaseModel);

                return Hold(mediaLock);
            }
        }

        /// <summary>
        /// Counts one more holder of the lock. The returned release acts once; the last holder's
        /// release unlocks.
        /// </summary>
        private Action Hold(MediaLock mediaLock)
        {
            // Called only from Lock while the monitor is held. The first caller takes the count
            // from 0 to 1.
            mediaLock.Holders++;
            var released = false;
            return () =>
            {
                lock (_lockedMediaModels)
                {
                    if (released)
                        return;

                    released = true;
                    // Example: two Lock calls on one model make the count 2. The first release
                    // drops it to 1 and keeps the leases. The second drops it to 0 and runs
                    // Unlock. Calling either release again does nothing because of the released
                    // flag.
                    if (--mediaLock.Holders == 0)
                        mediaLock.Unlock();
                }
            };
        }

        private AggregatedMediaLocks TryLockMedia(IMediaBaseModel media)
        {
            // One request covers the model and every descendant. For a volume with two children,
            // three GUIDs are sent.
            var mediaGuids = media.MeAndDescendants().Select(it => it.Guid).ToArray();
            var successfullyLockedLeases = _lockManager.LockResource(mediaGuids).ToList();

            // Success is judged only by whether any lease came back. An empty list fails, and any
            // non-empty list succeeds.
            if (!successfullyLockedLeases.Any())
                return new AggregatedMediaLocks();

            return new AggregatedMediaLocks(media.Guid, mediaGuids, successfullyLockedLeases);
        }

        private void LockManagerOnHandleLockingOut(IEnumerable<DeprivedLockInfo> deprivedlocks)
        {
            foreach (var deprivedLock in deprivedlocks)
            {
                LockManagerOnHandleLockingOutOld(deprivedLock.Resource, deprivedLock.ClientFriendlyName);
            }
        }

        private void LockManagerOnHandleLockingOutOld(Guid resource, string clientFriendlyName)
        {
            // Matches against every GUID covered by a held lock, including descendants, not just
            // the root GUIDs.
            var altIsInvolved = _aggregatedMediaLocks
                .SelectMany(it => it.LockedMediaGuids)
                .Any(it => it == resource);

            if (altIsInvolved)
                MediaDeprived?.Invoke(new DeprivedLock(resource, clientFriendlyName));
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;

            // Unsubscribing first means deprivation events arriving during shutdown are not turned
            // into MediaDeprived.
            _lockManager.HandleLockingOut -= LockManagerOnHandleLockingOut;

            lock (_lockedMediaModels)
            {
                // The values are copied because each Unlock removes its entry from the dictionary.
                // The monitor is reentrant, so the nested lock inside Unlock does not deadlock.
                foreach (var mediaLock in _lockedMediaModels.Values.ToList())
                {
                    // This bypasses the holder counts. A release handed out earlier can still drop
                    // its count to zero later, but Unlock then finds no entry and returns.
                    mediaLock.Unlock();
                }
            }
        }
    }
}
