using System;
using VelnoLin.Services.LockingService.Contracts.Service;

namespace VelnoLin.Services.LockingService.Service
{
	/// <summary>
	/// Thread-nonsafe helper class for managing timeout and mapping client <-> resource on the service implementation side
	/// </summary>
	internal class ClientInfo
	{
		/// <summary>
		/// The timeout is fixed per lease; only the refresh time and the level change afterwards.
		/// </summary>
		public ClientInfo(string clientId, string friendlyName, TimeSpan timeout, string resourceName, LockLevel lockLevel)
		{
			ClientId = clientId;
			FriendlyName = friendlyName;
			_timeout = timeout;
			ResourceName = resourceName;
			Level = lockLevel;
		}

		/// <summary>
		/// Name of resource associated with this client
		/// </summary>
		public string ResourceName { get; private set; }
		
		/// <summary>
		/// ID of client associated with this resource
		/// </summary>
		public string ClientId { get; private set; }

		/// <summary>
		/// Friendly name of client associated with this resource
		/// </summary>
		public string FriendlyName { get; private set; }

		/// <summary>
		/// Safe or unsafe lock level
		/// </summary>
		public LockLevel Level { get; private set; }

		/// <summary>
		/// Refreshes internal timeout logic for this resource
		/// </summary>
		public void RefreshWithLevel(LockLevel value)
		{
			Level = value;
			// Moving the refresh time is what keeps the lease alive, so each renew or re-acquire
			// restarts the full timeout.
			_lastTimeoutUpdate = DateTime.Now;
		}

		/// <summary>
		/// Returns whether information about this resource expired in reference to update timeout
		/// </summary>
		public bool HasTimeoutExpired()
		{
			// The lease lapses only once elapsed time strictly exceeds the timeout; with a 30 s
			// timeout, a lease refreshed 30 s ago is still held.
			return (DateTime.Now - _lastTimeoutUpdate) > _timeout;
		}

		/// <summary>
		/// Exposed so expired leases can be logged with the time they were last refreshed.
		/// </summary>
		public DateTime GetLastUpdateTimestamp()
		{
			return _lastTimeoutUpdate;
		}

		private readonly TimeSpan _timeout;
		/// <summary>
		/// Starts at construction time, so a new lease gets a full timeout before it can lapse.
		/// </summary>
		private DateTime _lastTimeoutUpdate = DateTime.Now;
	}
}
