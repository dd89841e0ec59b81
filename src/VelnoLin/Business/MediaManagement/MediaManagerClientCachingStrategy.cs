using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Two-tier cache: each record is held strongly for about 20 seconds after its last use, and
    /// only weakly after that. One read lock is taken for each newly cached guid and is released
    /// when that guid leaves the weak table.
    /// </summary>
    public sealed class MediaManagerClientCachingStrategy : IMediaManagerCachingStrategy, IDisposable
    {
        /// <summary>
        /// Guards _weakLeases, _strongLeases and _lockRequests. All reads and writes, including the
        /// background sweep, happen under this lock.
        /// </summary>
        private readonly object _lock;
        private readonly Dictionary<Guid, Infrastructure.Core.Weak.FenterixWeakReference<IMediaBaseModel>> _weakLeases ;
        private readonly List<StrongLeaseContainer<IMediaBaseModel>> _strongLeases;
        private readonly ILocker _locker;
        private readonly ILogger _logger;
        private readonly ManualResetEventSlim _garbageCollectionSignal;

        private bool _isDisposed;
        private bool _isRunning;
        /// <summary>
        /// One entry for each lock acquired in Add. RemoveUnlocked uses these instance ids to
        /// decide what counts as locked.
        /// </summary>
        private List<LockRequest> _lockRequests;

        /// <summary>
        /// Initialize a new instance of the <see cref="MediaManagerClientCachingStrategy"/> instance.
        /// </summary>
        /// <param name="locker">A <see cref="ILocker"/> instance.</param>
        /// <param name="loggerService">A <see cref="ILoggerService"/> instance.</param>
        public MediaManagerClientCachingStrategy(ILocker locker, ILoggerService loggerService)
        {
            _lock = new object();
            _weakLeases = new Dictionary<Guid, Infrastructure.Core.Weak.FenterixWeakReference<IMediaBaseModel>>();
            _strongLeases = new List<StrongLeaseContainer<IMediaBaseModel>>();
            _locker = locker;
            // A background thread sweeps the cache every 5 seconds until Dispose clears
            // _isRunning. It is a background thread, so it does not keep the process alive.
            var garbageCollectorThread = new Thread(PerformCacheGarbageCollection);
            garbageCollectorThread.Name = "MediaManagerCacheGarbageCollectionThread";
            garbageCollectorThread.IsBackground = true;
            // The event must exist before Start, because the thread waits on it after its first
            // sweep.
            _garbageCollectionSignal = new ManualResetEventSlim(false);
            _isRunning = true;
            _lockRequests = new List<LockRequest>();
            _logger = loggerService.GetLogger(GetType());
            garbageCollectorThread.Start();
        }

        /// <summary>
        /// Tries to get the cached item associated with the <paramref name="guid"/>.
        /// If a match is found then the current time will be set as the last usage time.
        /// </summary>
        /// <remarks> If there is no match for the identifier then null is returned.</remarks>
        /// <param name="guid"> The identifier used to locate the mediabasemodel.</param>
        /// <returns> The first media base model that matches the identifier given: otherwise null. </returns>
        public IMediaBaseModel TryGetCachedModel(Guid guid)
        {
            return PerformTryGetCachedModel(mediaBaseModel => mediaBaseModel.Guid == guid);
        }

        /// <summary>
        /// Tries to get the cached item associated with the <paramref name="id"/>.
        /// If a match is found then the current time will be set as the last usage time.
        /// </summary>
        /// <remarks> If there is no match for the identifier then null is returned.</remarks>
        /// <param name="id"> The identifier used to locate the mediabasemodel.</param>
        /// <returns> The first media base model that matches the identifier given: otherwise null. </returns>
        public IMediaBaseModel TryGetCachedModel(int id)
        {
            return PerformTryGetCachedModel(mediaBaseModel => mediaBaseModel.Id == id);
        }

        /// <summary>
        /// Tries to get the cached item associated with the <paramref name="importHash"/>.
        /// If a match is found then the current time will be set as the last usage time.
        /// </summary>
        /// <remarks> If there is no match for the identifier then null is returned.</remarks>
        /// <param name="importHash"> The identifier used to locate the mediabasemodel.</param>
        /// <returns> The first media base model that matches the identifier given: otherwise null. </returns>
        public IMediaBaseModel TryGetCachedModel(string importHash)
        {
            return PerformTryGetCachedModel(mediaBaseModel => mediaBaseModel.ImportHash == importHash);
        }

        /// <summary>
        /// Adds the given <paramref name="model"/> to the cache.
        /// The <see cref="IMediaBaseModel.Guid"/> of the <paramref name="model"/> is assumed to be a unique key.
        /// If the model is already registered then the existing instance will be returned.
        /// </summary>
        /// <param name="model">A <see cref="IMediaBaseModel"/> instance.</param>
        /// <returns>A <see cref="IMediaBaseModel"/> instance.</returns>
        /// <remarks> If the guid is already in the collection, then the <see cref="IMediaBaseModel"/> instance that is 
        /// already in the collection is returned and the passed guid is ignored. This will ensure consistent reference equality.
        /// If the guid were not already in the collection, then a read lock is acquired for the passed model and the
        /// passed model is returned.
        /// </remarks>
        public IMediaBaseModel Add(IMediaBaseModel model)
        {
		    // Null models and models with an empty guid are not cached and take no lock. The
		    // caller gets the same instance back.
		    if (model == null || model.Guid == Guid.Empty)
			{
				return model;
			}

            IMediaBaseModel toReturn;

            lock (_lock)
            {
                // A guid stays as a key even after its target has been collected. A null Target is
                // treated as a miss, and the entry is overwritten below.
                var weakLease = _weakLeases.SingleOrDefault(entry => entry.Key == model.Guid).Value;

                toReturn = weakLease?.Target;

                // The lock is acquired only on a miss. A hit reuses the instance already cached,
                // so callers share one reference and no second lock is taken.
                if (toReturn == null)
                {
                    // The patient guid is optional and passes as null when RootNode has no
                    // patient. RootNode itself is dereferenced and must not be null.
                    var lockInfo = new LockRequest(model.Guid, LockLevel.Read, LockType.Media, model.RootNode.Patient?.Guid);

                    // The lock is acquired before the request is recorded. If AcquireLock throws,
                    // nothing is cached and there is nothing to release later.
                    _locker.AcquireLock(lockInfo);
                    _lockRequests.Add(lockInfo);

                    _weakLeases[model.Guid] = new Infrastructure.Core.Weak.FenterixWeakReference<IMediaBaseModel>(model);
                    // The strong lease keeps the new model reachable for the 20 second window.
                    // Without it, the weak reference alone could let the model be collected
                    // straight away.
                    AddOrRefreshStrongLease(model);
                }
                else
                {
                    AddOrRefreshStrongLease(toReturn);
                }
            }

            // Keeps the passed model reachable until the method returns.
            GC.KeepAlive(model);

            // On a hit this is the cached instance, not the argument.
            return toReturn ?? model;
        }

        /// <summary>
        /// Removes the given collection of <paramref name="models"/> from the cached collection.
        /// </summary>
        /// <param name="models">A collection of <see cref="IMediaBaseModel"/> instances.</param>
        public void RemoveModels(IEnumerable<IMediaBaseModel> models) => RemoveModels(models?.Select(model => model.Guid));

        /// <summary>
        /// Removes the given collection of <paramref name="guids"/> from the cached collection and releases their associated locked instances.
        /// </summary>
        /// <param name="guids">A collection of <see cref="IMediaBaseModel"/> guids.</param>
        public void RemoveModels(IEnumerable<Guid> guids)
        {
            if (guids == null)
            {
                return;
            }

            // Empty guids are dropped because Add never caches them. An input with nothing left
            // takes no lock.
            var filteredGuids = guids.Where(guid => guid != Guid.Empty).ToList();

            if (!filteredGuids.Any())
            {
                return;
            }

            lock (_lock)
            {
                Remove(strongLease => IsStrongLeaseIdentifiedByAndContainedInIdList(strongLease, filteredGuids), 
                       weakLease => IsTargetIdentifiedByAndContainedInIdList(weakLease, filteredGuids));
            }
        }

        /// <summary>
        /// Removes all instances from the cache and release their locked instances.
        /// </summary>
        public void RemoveAll()
        {
            lock (_lock)
            {
                Clear();
            }
        }

        /// <summary>
        /// Removes unlocked <see cref="IMediaBaseModel"/> instances only.
        /// </summary>
        public void RemoveUnlocked() 
        {
            lock (_lock)
            {
                // A guid counts as locked if any recorded request names it. Distinct guards
                // against duplicate requests for one guid.
                var lockedMediaGuids = _lockRequests.Select(request => request.InstanceId).Distinct().ToList();

                // Both the strong leases and the weak entries of every guid without a recorded
                // lock request are dropped. Weak entries whose target has been collected are
                // always dropped by Remove.
                Remove(strongLease => IsStrongLeaseNotContainedInIdList(strongLease, lockedMediaGuids), 
                       weakLease => IsTargetNotContainedInIdList(weakLease, lockedMediaGuids));
            }
        }

        /// <summary>
        /// Performs the execution logic for <see cref="IDisposable"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Indicates whether or not the <see cref="FenterixWeakReference{T}"/> target is valid.
        /// </summary>
        /// <typeparam name="T">A <see cref="WeakReference"/> of any type.</typeparam>
        /// <param name="weakReference">A <see cref="FenterixWeakReference{T}"/> instance.</param>
        /// <returns> True if the <see cref="FenterixWeakReference{T}"/> target is not null: otherwise false.</returns>
        private static bool IsValid<T>([CanBeNull] Infrastructure.Core.Weak.FenterixWeakReference<T> weakReference) where T : class 
            => (weakReference?.Target is null) is false;

        private static bool IsStrongLeaseIdentifiedByAndContainedInIdList(StrongLeaseContainer<IMediaBaseModel> strongLeaseContainer, ICollection<Guid> guids)
            => strongLeaseContainer?.Data is { } model && guids.Contains(model.Guid);

        /// <summary>
        /// Indicates whether or not the <paramref name="strongLeaseContainer"/> is contained within the given <paramref name="idList"/>.
        /// </summary>
        /// <param name="strongLeaseContainer">A <see cref="StrongLeaseContainer{T}"/> instance.</param>
        /// <param name="idList">A collection of media base model guids.</param>
        /// <returns>True if the strong lease holds a model whose guid is not contained in the list: otherwise false.</returns>
        private static bool IsStrongLeaseNotContainedInIdList(StrongLeaseContainer<IMediaBaseModel> strongLeaseContainer, IReadOnlyList<Guid> idList)
            => strongLeaseContainer?.Data is { } model && idList.Contains(model.Guid) is false;

        private static bool IsTargetIdentifiedByAndContainedInIdList(Infrastructure.Core.Weak.FenterixWeakReference<IMediaBaseModel> weakReference, ICollection<Guid> guids)
            => weakReference?.Target is { } model && guids.Contains(model.Guid);

        /// <summary>
        /// Indicates whether or not the <paramref name="weakReference"/> is contained within the given <paramref name="idList"/>.
        /// </summary>
        /// <param name="weakReference">A weak reference instance.</param>
        /// <param name="idList">A collection of media base model guids.</param>
        /// <returns>True if the weak reference holds a model whose guid is not contained in the list: otherwise false.</returns>
        private static bool IsTargetNotContainedInIdList(Infrastructure.Core.Weak.FenterixWeakReference<IMediaBaseModel> weakReference, IReadOnlyList<Guid> idList)
            => weakReference?.Target is { } model && idList.Contains(model.Guid) is false;

        /// <summary>
        /// Performs the execution logic for <see cref="IDisposable"/>.
        /// </summary>
        /// <param name="disposing">A <see cref="bool"/></param>
        private void Dispose(bool disposing)
        {
            if (_isDisposed) { return; }

            // The flag is cleared before Set, so the woken thread sees it and exits instead of
            // sweeping again.
            _isRunning = false;
            _garbageCollectionSignal.Set();

            // Disposes the cached models and releases every recorded lock. _isDisposed is set only
            // after this, so calling Dispose again after a failure here retries the cleanup.
            RemoveAll();

            _isDisposed = true;
        }

        /// <summary>
        /// Releases the lock instances with the given <paramref name="removedMediaBaseModels"/> instances.
        /// </summary>
        /// <param name="removedMediaBaseModels">The guids of the removed media base models.</param>
        private void ReleaseLockInstances(IList<Guid> removedMediaBaseModels)
        {
            // Skips the locker call when nothing was removed.
            if (removedMediaBaseModels.Any())
            {
                // The list is copied before the loop, because _lockRequests is changed inside it.
                var releaseList = _lockRequests.Where(lockInfo => removedMediaBaseModels.Contains(lockInfo.InstanceId)).ToList();
                _locker.ReleaseLocks(releaseList);

                foreach (var request in releaseList)
                {
                    _lockRequests.Remove(request);
                }
            }
        }

        /// <summary>
        /// Releases all lock instances contained within this strategy.
        /// </summary>
        private void ReleaseAllLockInstances()
        {
            if (_lockRequests.Any() is false) { return; }

            // Releasing through an unregistered or disposed locker is skipped. The requests are
            // still cleared, so they are not tracked again.
            if (_locker.IsRegistered && !_locker.IsDisposed)
            {
                _locker.ReleaseLocks(_lockRequests);
            }

            _lockRequests.Clear();
        }

        /// <summary>
        /// Performs a deletion based on the given selectors.
        /// </summary>
        /// <param name="strongLeaseSelector">A predicate selecting the strong leases to remove.</param>
        /// <param name="weakLeaseSelector">A <see cref="Func{T,TResult}"/> selecting the weak leases to remove.</param>
        private void Remove(Predicate<StrongLeaseContainer<IMediaBaseModel>> strongLeaseSelector, Func<Infrastructure.Core.Weak.FenterixWeakReference<IMediaBaseModel>, bool> weakLeaseSelector)
        {
            // Strong leases are dropped first, so a removed model is no longer held by this cache
            // once its weak entry goes.
            _strongLeases.RemoveAll(strongLeaseSelector);

            // Entries whose target has already been collected are removed whatever the selector
            // says. Their locks are released with the rest.
            var removedMediaBaseModels = _weakLeases.Where(weakLease => weakLease.Value?.Target is null || weakLeaseSelector(weakLease.Value))
                                                    .Select(weakLease => weakLease.Key).ToList();

            foreach (var key in removedMediaBaseModels)
            {
                if (_weakLeases.ContainsKey(key))
                {
                    // The target is read before the key is removed. It can be null if it was
                    // collected, and then nothing is disposed.
                    var item = _weakLeases[key].Target as IDisposable;
                    _weakLeases.Remove(key);
                    item?.Dispose();
                }
            }

            // Locks are released after the models are disposed and removed from the table.
            ReleaseLockInstances(removedMediaBaseModels);
        }

        /// <summary>
        /// Clears out all strong and weak leases as well as lock instances.
        /// </summary>
        private void Clear()
        {
            _strongLeases.Clear();

            // Targets are captured first, because clearing the dictionary drops the only
            // references this class holds.
            var items = _weakLeases.Select(entry => entry.Value?.Target).ToList();

            _weakLeases.Clear();

            foreach (var item in items)
            {
                (item as IDisposable)?.Dispose();
            }

            ReleaseAllLockInstances();
        }

        /// <summary>
        /// Performs the model fetch.
        /// </summary>
        /// <param name="selector">A <see cref="Func{IMediaBaseModel,bool}"/> instance.</param>
        /// <returns>A <see cref="IMediaBaseModel"/> instance.</returns>
        private IMediaBaseModel PerformTryGetCachedModel(Func<IMediaBaseModel, bool> selector)
        {
            lock (_lock)
            {
                // SingleOrDefault throws if two live cached models match the selector, for example
                // two models sharing an id or an import hash.
                var toReturn = _weakLeases.Select(weakLease => weakLease.Value?.Target)
                                          .Where(model => model is not null)
                                          .Where(selector)
                                          .SingleOrDefault();

                if (toReturn is not null)
                {
                    // A disposed model is reported as a miss, but its entry and lock stay until a
                    // sweep or a removal drops them.
                    if (toReturn.IsDisposed) { return null; }
                    // Each hit restarts the 20 second strong-lease window.
                    AddOrRefreshStrongLease(toReturn);
                }

                return toReturn;
            }
        }

        /// <summary>
        /// Adds the given <paramref name="mediaBaseModel"/> to the collection if not already in the collection.
        /// If the <paramref name="mediaBaseModel"/> already exists in the collection, then the last usage is set to the 
        /// current time.
        /// </summary>
        /// <param name="mediaBaseModel">A <see cref="IMediaBaseModel"/> instance.</param>
        private void AddOrRefreshStrongLease(IMediaBaseModel mediaBaseModel)
        {
            // Lookup is by reference equality, so two different instances with the same guid would
            // get separate leases.
            var strongLeaseContainer = _strongLeases.SingleOrDefault(strongLease => strongLease.Data == mediaBaseModel);

            if (strongLeaseContainer is null)
            {
                _strongLeases.Add(new StrongLeaseContainer<IMediaBaseModel>(mediaBaseModel));
            }
            else
            {
                strongLeaseContainer.Refresh();
            }
        }

        /// <summary>
        /// Performs the execution logic for the cache garbage collection thread.
        /// </summary>
        private void PerformCacheGarbageCollection()
        {
            try
            {
                _logger.Info($"The thread with name '{Thread.CurrentThread.Name}' and id '{Thread.CurrentThread.ManagedThreadId}'" +
                             $" of an instance of the {GetType().FullName} is running.");

                while (true)
                {
                    if (_isRunning is false)
                    {
                        _logger.Info($"The thread with name '{Thread.CurrentThread.Name}' and id '{Thread.CurrentThread.ManagedThreadId}'" +
                                     $" of an instance of the {GetType().FullName} has been stopped, successfully.");

                        break;
                    }

                    CollectGarbageAndUpdateLeases();

                    // The wait ends after 5000 ms or straight away when Dispose sets the signal.
                    // The signal is never reset, so after Dispose the loop sees _isRunning false
                    // and stops.
                    _garbageCollectionSignal.Wait(5000);
                }
            }
            catch (ThreadAbortException abortException)
            {
                // ResetAbort lets the thread end normally after the error is logged, instead of
                // the abort being raised again.
                Thread.ResetAbort();
                _logger.Error("An exception occurred within the thread" + 
                              $" with name '{Thread.CurrentThread.Name}' and id '{Thread.CurrentThread.ManagedThreadId}'", abortException);
            }
            catch (Exception e)
            {
                // Any other exception ends the sweep thread for good. After that, entries are
                // removed only by the explicit remove calls.
                _logger.Error("An exception occurred within the thread" + 
                              $" with name '{Thread.CurrentThread.Name}' and id '{Thread.CurrentThread.ManagedThreadId}'", e);
            }
        }

        /// <summary>
        /// Peforms garbage collection on stale items.
        /// </summary>
        private void CollectGarbageAndUpdateLeases()
        {
            lock (_lock)
            {
                // A strong lease unused for more than 20000 ms is dropped, and after that the
                // model is held only weakly. A weak entry is removed, and its lock released, once
                // its target is no longer alive.
                Remove(strongLease => DateTime.Now.Subtract(strongLease.LastUsage).TotalMilliseconds > 20000, 
                       weakLease => !(weakLease?.IsAlive ?? false));
            }
        }

    }
}
