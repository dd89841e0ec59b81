/*
 * Wraps the locking-service leases taken for one media, identified by Anchor, together with a
 * callback that releases them. Success depends only on whether an unlock callback was supplied.
 * The lease can be ended once, in one of two ways. Dispose runs the callback. AbandonLeaseControl
 * hands the raw leases back without running the callback. Whichever of these is called second
 * throws.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Locking;
using VelnoLin.Services.LockingService.Contracts.Client;

namespace VelnoLin.Business.MediaManagement.Locking
{
    internal class MediaLockHelperLease : IMediaLockHelperLease
    {
        private readonly IEnumerable<ILockLease> _leases;
        private readonly Action<MediaLockHelperLease> _unlockAction;
        private bool _isDisposed;

        public static MediaLockHelperLease Failed()
        {
            return new MediaLockHelperLease(Guid.Empty, null, null);
        }

        public static MediaLockHelperLease Success(
            Guid anchor,
            IEnumerable<ILockLease> leases,
            Action<MediaLockHelperLease> unlockAction)
        {
            return new MediaLockHelperLease(anchor, leases, unlockAction);
        }

        private MediaLockHelperLease(Guid anchor, IEnumerable<ILockLease> leases, Action<MediaLockHelperLease> unlockAction = null)
        {
            Anchor = anchor;
            _leases = leases;
            _unlockAction = unlockAction;
            // Failed() passes no callback, so it reports WasSuccessful as false and carries no
            // leases.
            WasSuccessful = _unlockAction != null;
        }

        public bool WasSuccessful { get; private set; }
        public Guid Anchor { get; private set; }

        /// <summary>
        /// Marks the lease disposed first, so calling this after Dispose, or twice, throws instead
        /// of returning leases that were already released.
        /// </summary>
        internal IEnumerable<ILockLease> AbandonLeaseControl()
        {
            MarkAsDisposed();
            return _leases;
        }

        public void Dispose()
        {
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
