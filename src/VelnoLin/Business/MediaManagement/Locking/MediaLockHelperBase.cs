using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.MediaManagement.Locking
{
    /// <summary>
    /// Locks media together with all their descendant items and keeps every lease it grants until
    /// it is released or the helper is disposed.
    /// </summary>
    public abstract class MediaLockHelperBase : IMediaLockHelper
    {
        private static int _instanceCount;
        private readonly int _instanceId;
        private readonly List<MediaLockHelperLease> _leases;
        private readonly ILockManager _lockManager;
        private readonly ILogger _logger;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryTreeBuilder _mediaSummaryTreeBuilder;
        private bool _isDisposed;

        protected MediaLockHelperBase(ILockManager lockManager, ILoggerService loggerService, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryTreeBuilder mediaSummaryTreeBuilder)
        {
            _mediaSummaryTreeBuilder = mediaSummaryTreeBuilder;
            _mediaSummaryGateway = mediaSummaryGateway;
            // Instance ids are used only in log output. The unsynchronized increment may hand out
            // duplicates across threads.
            _instanceId = _instanceCount++;
            _logger = loggerService.GetLogger(GetType());
            _lockManager  = lockManager;
            _leases = new List<MediaLockHelperLease>();
        }

        public IMediaLockHelperLease TryLockMedia(IMediaBaseModel media, bool lockSafe = false)
        {
            var lease = TryLockMedia(media.AsEnumerable(), lockSafe);

            // A single model yields exactly one node lease, so Single holds on success.
            return lease.WasSuccessful ? lease.Leases.Single() : MediaLockHelperLease.Failed();
        }

        public IAggregatedMediaLockHelperLease TryLockMedia(IEnumerable<IMediaBaseModel> media, bool lockSafe = false)
        {
            var mediaGuids = media.Select(it => it.Guid).ToList();
            var mediaSummarySet = _mediaSummaryGateway.GetSummarySet(mediaGuids);
            var allTreeNodes = _mediaSummaryTreeBuilder.BuildTree(mediaSummarySet)
                .SelectMany(it => it.Flatten())
                .ToDictionary(it => it.MediaSummary.Guid, it => it);
            // The indexer throws KeyNotFoundException when a requested Guid is absent from the
            // summary set.
            var treeNodes = mediaGuids.Select(it => allTreeNodes[it]);

            return TryLockMedia(treeNodes, lockSafe);
        }

        public IAggregatedMediaLockHelperLease TryLockMedia(ITreeNode<IMediaSummary> treeNode, bool lockSafe = false)
        {
            return TryLockMedia(treeNode.AsEnumerable(), lockSafe);
        }

        public IAggregatedMediaLockHelperLease TryLockMedia(IEnumerable<ITreeNode<IMediaSummary>> treeNodes, bool lockSafe = false)
        {
            // Materialized because the node list may be walked twice, once for the normal attempt
            // and once for the forced one.
            var nodes = treeNodes.ToList();

            var lockResult = TryLockMediaInternal(nodes, lockSafe, false);
            if (lockResult.WasSuccessful)
            {
                return lockResult;
            }

            // This may throw an exception indicating that we still cannot gain (force) the lock.
            if (!LockMediaOverride())
            {
                return lockResult;
            }

            // Now that we received the override and don't have to deal with a possible exception, take the lock using the force.
            return TryLockMediaInternal(nodes, lockSafe, true);
        }

        /// <summary>
        /// This method is not public, because all external calls for the locking mechanism are handled by <see cref="TryLockMedia(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel,bool)"/>.
        /// The first call of said method usually resolves to a call to this method, and so if a call to this method is unsuccessful, a second call to this method 
        /// may occur via the  <see cref="LockMediaOverride"/>.
        /// </summary>
        private IAggregatedMediaLockHelperLease TryLockMediaInternal(IEnumerable<ITreeNode<IMediaSummary>> treeNodes, bool lockSafe, bool forceLock)
        {
            var privateLeases = new List<MediaLockHelperLease>();

            // If a later node fails, the leases of earlier nodes in privateLeases are released
            // before returning, without being registered.
            foreach (var treeNode in treeNodes.ToList())
            {
                List<ILockLease> lockResults;

                var mediaIds = treeNode.Flatten()
                    .Select(it1 => it1.MediaSummary.Guid)
                    .ToArray();

                if (forceLock)
                {
                    // We cannot check if we can gain the lock to override it. When returning false, we may still have an unlocked mediaId of the set to lock, so we cannot work with that either.
                    if (_lockManager.GetLocks(LockQuery.All).Where(it2 => mediaIds.Contains(it2.ResourceGuid)).Any(it2 => it2.AcquisitionMode == AcquisitionMode.Safe))
                    {
                        OnForceLockoutFailed();
                        DisposeLeases(privateLeases, privateLeases.SelectMany(it => it.AbandonLeaseControl()).ToList());
                        return AggregatedMediaLockHelperLease.Failed();
                    }

                    lockResults = lockSafe
                        ? _lockManager.LockResourceSafeForceLockout(mediaIds).ToList()
                        : _lockManager.LockResourceForceLockout(mediaIds).ToList();
                }
                else
                {
                    lockResults = lockSafe
                        ? _lockManager.LockResourceSafe(mediaIds).ToList()
                        : _lockManager.LockResource(mediaIds).ToList();
                }

                // An empty result counts as failure for the whole call.
                if (!lockResults.Any())
                {
                    DisposeLeases(privateLeases, privateLeases.SelectMany(it => it.AbandonLeaseControl()).ToList());
                    return AggregatedMediaLockHelperLease.Failed();
                }

                var leaseInternal = MediaLockHelperLease.Success(
                    treeNode.MediaSummary.Guid, 
                    lockResults,
                    that => DisposeLeases(that.AsEnumerable(), lockResults));

                // Internally remember the leases that hold our locks.
                privateLeases.Add(leaseInternal);
            }

            // Leases are registered only after every node has locked, which is what lets helper
            // Dispose release them.
            _leases.AddRange(privateLeases);

            LogCurrentState();

            return AggregatedMediaLockHelperLease.Success(
                privateLeases,
                that =>
                    DisposeLeases(that.LeasesInternal,
                        that.LeasesInternal.SelectMany(it => it.AbandonLeaseControl()).ToList()));
        }

        private void DisposeLeases(IEnumerable<MediaLockHelperLease> privateLeases, IEnumerable<ILockLease> lockingServiceLeases)
        {
            _lockManager.ReleaseLocks(lockingServiceLeases);

            foreach (var privateLease in privateLeases)
            {
                _leases.Remove(privateLease);
            }
        }

        /// <summary>
        /// Hook for subclasses, called when a forced lock is blocked by a ProcessExclusive lock.
        /// </summary>
        protected virtual void OnForceLockoutFailed()
        {
        }

        /// <summary>
        /// Decides whether to retry by force. Returning false keeps the result of the first
        /// attempt.
        /// </summary>
        protected virtual bool LockMediaOverride()
        {
            return false;
        }

        private void LogCurrentState()
        {
            _logger.DebugFormat("Media locks changed for MLH instance {0}. Aggregated lease count: {1}.", _instanceId, _leases.Count);
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                throw new Exception(GetType().Name + " is already disposed and cannot be disposed twice.");
            }
            
            _isDisposed = true;
            // Releases everything still held. The copy is needed because DisposeLeases removes
            // items from _leases.
            DisposeLeases(_leases.ToList(), _leases.SelectMany(it => it.AbandonLeaseControl()).ToList());
        }
    }
}
