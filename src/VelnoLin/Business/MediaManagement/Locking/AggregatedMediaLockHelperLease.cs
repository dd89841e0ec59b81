/*
 * Represents the result of locking several media as one group. A failed instance carries no
 * leases; a successful one carries the per-media leases and a callback that releases them. Success
 * depends only on whether the leases collection is non-null. Dispose runs once on a successful
 * instance. It marks the instance disposed before invoking the callback, so a second call throws
 * before anything is released again.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Locking;

namespace VelnoLin.Business.MediaManagement.Locking
{
    internal class AggregatedMediaLockHelperLease : IAggregatedMediaLockHelperLease
    {
        private readonly Action<AggregatedMediaLockHelperLease> _unlockAction;
        private bool _isDisposed;

        public static AggregatedMediaLockHelperLease Failed()
        {
            return new AggregatedMediaLockHelperLease(null, null);
        }

        public static AggregatedMediaLockHelperLease Success(
            IReadOnlyCollection<MediaLockHelperLease> leases,
            Action<AggregatedMediaLockHelperLease> unlockAction)
        {
            return new AggregatedMediaLockHelperLease(leases, unlockAction);
        }

        private AggregatedMediaLockHelperLease(
            IReadOnlyCollection<MediaLockHelperLease> leases, 
            Action<AggregatedMediaLockHelperLease> unlockAction)
        {
            // Failed() passes null leases, so WasSuccessful is false. Success with an empty but
            // non-null collection still counts as successful.
            WasSuccessful = leases != null;
            LeasesInternal = leases;
            _unlockAction = unlockAction;
        }

        public bool WasSuccessful { get; private set; }

        /// <summary>
        /// Exposes LeasesInternal through the interface type, so it is null on a failed instance.
        /// </summary>
        public IReadOnlyCollection<IMediaLockHelperLease> Leases
        {
            get { return LeasesInternal; }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public IReadOnlyCollection<MediaLockHelperLease> LeasesInternal { get; private set; }

        public void Dispose()
        {
            // A failed instance has no unlock callback, so disposing it throws instead of calling
            // a null delegate.
            if (!WasSuccessful)
            {
                throw new Exception("Cannot dispose an unsuccessful MediaLockHelperLease.");
            }

            MarkAsDisposed();
            _unlockAction(this);
        }

        private void MarkAsDisposed()
        {
            if (_isDisposed)
            {
                throw new Exception(GetType().Name + " is already disposed and cannot be disposed twice.");
            }

            _isDisposed = true;
        }
    }
}
