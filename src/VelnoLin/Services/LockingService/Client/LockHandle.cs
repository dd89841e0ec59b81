using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.LockingService.Contracts.Client;

namespace VelnoLin.Services.LockingService.Client
{
	/// <summary>
	/// Thread-nonsafe lock handle incorporating a single resource of a service with multiple leases
	/// </summary>
    internal class LockHandle
    {
        public LockHandle(string resourceName)
        {
            ResourceName = resourceName;
        }

        /// <summary>
        /// Name of associated resource
        /// </summary>
        public string ResourceName { get; private set; }

        /// <summary>
        /// Returns current lock handle acquisition mode
        /// </summary>
		public AcquisationMode CurrentAcquisation
		{
			get
			{
				CleanupWeakLeases();
				// Safe wins if any live lease is safe; with no live leases the mode falls back to
				// UnsafeLease.
				return _leases.Select(weakReference => weakReference.TryGetTargetEx()).Where(lockLease => lockLease != null).Any(lockLease => lockLease.IsSafeLease) ? AcquisationMode.Safe : AcquisationMode.Unsafe;
			}
		}

        /// <summary>
        /// Returns whether current lock handle has any leases incorporated
        /// </summary>
        public bool HasLeases
        {
            get
            {
                CleanupWeakLeases();
                // After cleanup, every remaining reference points to a live lease, so Any reflects
                // live leases only.
                return _leases.Any();
            }
        }

        /// <summary>
		/// Registers this resource handle with specified lease level
        /// </summary>
		public ILockLease RegisterLease(bool isSafeLease)
        {
            CleanupWeakLeases();

			// The caller must keep the returned lease alive; this handle only keeps a weak
			// reference to it.
			var lockLease = new LockLease(isSafeLease);
            _leases.Add(new WeakReference<LockLease>(lockLease));
            return lockLease;
        }

        /// <summary>
        /// Returns whether lock handle contains specified lease
        /// </summary>
        public bool HasLease(ILockLease lease)
        {
            CleanupWeakLeases();
            return _leases.Any(weakReference => weakReference.TryGetTargetEx() == lease);
        }

        public void UnregisterLease(ILockLease lease)
        {
            CleanupWeakLeases();

            // Leases are matched by reference identity, so only the exact instance returned by
            // RegisterLease is removed.
            var weakReference = _leases.FirstOrDefault(r => r.TryGetTargetEx() == lease);
            if (weakReference != null)
            {
                _leases.Remove(weakReference);
            }
        }

        private void CleanupWeakLeases()
        {
            // Iterates over a copy, because the live list is changed inside the loop.
            foreach (var weakReference in _leases.ToList())
            {
                if (weakReference.TryGetTargetEx() == null)
                {
                    _leases.Remove(weakReference);
                }
            }
        }
		
        /// <summary>
        /// Held weakly, so a lease the caller drops stops counting once it is collected, without
        /// any explicit unregister.
        /// </summary>
        private readonly List<WeakReference<LockLease>> _leases = new List<WeakReference<LockLease>>();
    }
}
