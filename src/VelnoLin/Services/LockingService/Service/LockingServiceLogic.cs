using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.LockingService.Contracts.Service;

namespace VelnoLin.Services.LockingService.Service
{
	/// <summary>
	/// Library-specific logic unit overseeing clients' requests regarding locks 
	/// </summary>
	public class LockingServiceLogic
    {
        /// <summary>
        /// Consructor initializing service logic with lock release timeout
        /// </summary>
        public LockingServiceLogic(TimeSpan lockTimeout)
        {
            _lockTimeout = lockTimeout;
            _logger = LoggerService.GetInstance().GetLogger(GetType());
            _logger.Info($"LockingServiceLogic instance created with lease timeout {lockTimeout:g}");
        }

        /// <summary>
        /// Attempts to acquire locks for specified resource names
        /// </summary>
        public AcquisitionResult[] AcquireUnsafe(string clientId, IEnumerable<string> resourceNames, string friendlyName, bool force)
        {
            // Every public operation holds the list's monitor and purges expired entries first, so
            // a lapsed lease can be taken over within the same call.
            lock (_locks)
            {
                CollectExpiredLocks();
                return DoAcquire(clientId, resourceNames, friendlyName, force, LockLevel.Unsafe);
            }
        }

        /// <summary>
        /// Attempts to acquire locks for specified resource names
        /// </summary>
        public AcquisitionResult[] AcquireSafe(string clientId, IEnumerable<string> resourceNames, string friendlyName, bool force)
        {
            lock (_locks)
            {
                CollectExpiredLocks();
                return DoAcquire(clientId, resourceNames, friendlyName, force, LockLevel.Safe);
            }
        }

        /// <summary>
        /// Renews "unsafe" locks for specified resource names
        /// </summary>
        public AcquisitionResult[] RenewUnsafe(string clientId, IEnumerable<string> resourceNames)
        {
            lock (_locks)
            {
                CollectExpiredLocks();
                return DoRenew(clientId, resourceNames, LockLevel.Unsafe);
            }
        }

        /// <summary>
        /// Renews "safe" locks for specified resource names
        /// </summary>
        public AcquisitionResult[] RenewSafe(string clientId, IEnumerable<string> resourceNames)
        {
            lock (_locks)
            {
                CollectExpiredLocks();
				return DoRenew(clientId, resourceNames, LockLevel.Safe);
            }
        }

        /// <summary>
        /// Releases list of resources owned by client specified by ID
        /// </summary>
        public void Release(string clientId, IEnumerable<string> resourceNames)
        {
            lock (_locks)
            {
                CollectExpiredLocks();

				// Materialised with ToList before removing, because removing from _locks while the
				// query enumerates it would throw.
				foreach (var clientInfo in resourceNames.Select(TryGetLock).Where(clientInfo => clientInfo != null).Where(clientInfo => clientInfo.ClientId == clientId).ToList())
				{
					_locks.Remove(clientInfo);
				}
            }
        }

        /// <summary>
        /// Returns all existing resources and their clients
        /// </summary>
        public ResourceDto[] GetLocks()
        {
            lock (_locks)
            {
                CollectExpiredLocks();
                // A resource appears once with its single owner; IsSafe is true only for
                // Safe-level entries.
                return _locks.Select(clientInfo => new ResourceDto(clientInfo.ResourceName, new ClientDto(clientInfo.ClientId, clientInfo.FriendlyName, clientInfo.Level == LockLevel.Safe))).ToArray();
            }
        }

		/// <summary>
		/// Contains the logic of client request resource acquiring processing
		/// </summary>
		private AcquisitionResult[] DoAcquire(string clientId, IEnumerable<string> resourceNames, string friendlyName, bool force, LockLevel lockLevel)
		{
			var acquisitionResult = new List<AcquisitionResult>();
			foreach (var resourceName in resourceNames)
			{
				// fetch current lock info
				var clientInfo = TryGetLock(resourceName);
				
				// resource is free
				if (clientInfo == null)
				{
					// A fresh acquisition is stored with the requested level; a later acquire or
					// renew by the same owner may change it.
					AddResource(clientId, friendlyName, resourceName, lockLevel);
					acquisitionResult.Add(new AcquisitionResult(resourceName, null));
				}
				else
				{
					// resource has another client associated with it
					if (clientInfo.ClientId != clientId)
					{
						// existing lock is safe, can't override it
						if (clientInfo.Level == LockLevel.Safe)
						{
							// A non-null holder name in the result means the resource was not
							// granted.
							acquisitionResult.Add(new AcquisitionResult(resourceName, clientInfo.FriendlyName));
						}
						// existing lock is unsafe, override it only when forced
						else if (force)
						{
							// A forced takeover removes the old entry first, keeping at most one
							// entry per resource name for TryGetLock.
							_locks.Remove(clientInfo);
							AddResource(clientId, friendlyName, resourceName, lockLevel);
							acquisitionResult.Add(new AcquisitionResult(resourceName, null));
						}
						else
						{
							acquisitionResult.Add(new AcquisitionResult(resourceName, clientInfo.FriendlyName));
						}
					}
					// the resource is already acquired by the same client, renewing it
					else
					{
						clientInfo.RefreshWithLevel(lockLevel);
						acquisitionResult.Add(new AcquisitionResult(resourceName, null));
					}
				}
			}
			return acquisitionResult.ToArray();
		}

		/// <summary>
		/// Contains the logic of client request resource renewing processing
		/// </summary>
		private AcquisitionResult[] DoRenew(string clientId, IEnumerable<string> resourceNames, LockLevel lockLevel)
		{
			var acquisitionResult = new List<AcquisitionResult>();
			foreach (var resourceName in resourceNames)
			{
				// fetch current lock info
				var clientInfo = TryGetLock(resourceName);

				// resource is free
				if (clientInfo == null)
				{
					// An unheld or already expired resource is reported with the holder name
					// "UNKNOWN" instead of being re-acquired.
					acquisitionResult.Add(new AcquisitionResult(resourceName, "UNKNOWN"));
				}
				else
				{
					// resource has another client associated with it
					if (clientInfo.ClientId != clientId)
					{
						acquisitionResult.Add(new AcquisitionResult(resourceName, clientInfo.FriendlyName));
					}
					// resource has the client we're looking for -> renew but NOT redefine lock
					else
					{
						// Renew changes the level and the refresh time, but never the owner.
						clientInfo.RefreshWithLevel(lockLevel);
						acquisitionResult.Add(new AcquisitionResult(resourceName, null));
					}
				}
			}
			return acquisitionResult.ToArray();
		}

		/// <summary>
		/// Add resource
		/// </summary>
		private void AddResource(string clientId, string friendlyName, string resourceName, LockLevel lockLevel)
		{
			_locks.Add(new ClientInfo(clientId, friendlyName, _lockTimeout, resourceName, lockLevel));
		}

        /// <summary>
        /// Attempts to return a lock by resource name
        /// </summary>
        private ClientInfo TryGetLock(string resourceName)
        {
            // SingleOrDefault throws if two entries share a name, so the list must hold at most
            // one entry per resource.
            return _locks.SingleOrDefault(clientInfo => clientInfo.ResourceName == resourceName);
        }

        /// <summary>
        /// Forces cleanup process, releasing all expired resource locks
        /// </summary>
        private void CollectExpiredLocks()
        {
            // Copied into a list first so entries can be removed from _locks afterwards.
            var expiredLocks = _locks.Where(clientInfo => clientInfo.HasTimeoutExpired()).ToList();
            if (!expiredLocks.Any())
            {
                return;
            }

            foreach (var expiredLock in expiredLocks)
            {
                _locks.Remove(expiredLock);
            }

            // Builds one log line for every removed entry, e.g. " {ResName:a | Client:x |
            // LastUpdTime:...}".
            var reason = expiredLocks.Aggregate(string.Empty, (curr, next) => curr + $" {{ResName:{next.ResourceName} | Client:{next.FriendlyName} | LastUpdTime:{next.GetLastUpdateTimestamp():s}}}");
            _logger.Warn($"Removed expired locks: {reason}");
        }
        
        /// <summary>
        /// Also the monitor object for all operations; access it only while holding that lock.
        /// </summary>
        private readonly List<ClientInfo> _locks = new List<ClientInfo>();
        private readonly TimeSpan _lockTimeout;
        private readonly ILogger _logger;
    }
}
