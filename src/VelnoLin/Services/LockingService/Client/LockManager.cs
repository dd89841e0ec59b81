/*
 * Client side of a GUID-keyed locking service. It acquires locks through ILockingService, keeps
 * one LockHandle per resource name, and registers a lease on that handle for each successful
 * request. A pool-thread loop runs about every 1.5 s: it releases handles with no leases left,
 * then renews the rest in separate unsafe and safe batches. When a renewal fails, or a pass
 * throws, the affected handles are dropped and both events are raised on a task. _acquisationLock
 * guards _handles and the service calls on every path except GetLocks. Dispose releases everything
 * and stops the loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Services.LockingService.Contracts.Service;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Services.LockingService.Client
{
	public class LockManager : ILockManager
	{
		/// <summary>
		/// Sent with every acquire request, in the form user__machine.
		/// </summary>
		public static readonly string ClientFriendlyName = System.Environment.UserName + "__" + System.Environment.MachineName;
		/// <summary>
		/// Static, so every LockManager in the process shares one client id. The service tracks
		/// ownership by it, and GetLocks compares against it to tell mine from others'.
		/// </summary>
		private static readonly string _clientId = System.Guid.NewGuid().ToString("D");

		/// <summary>
		/// IsSafe selects AcquireSafe or AcquireUnsafe and the lease kind; LockOut is passed to the
		/// service unchanged.
		/// </summary>
		internal class LockRequestMode
		{
			public bool IsSafe { get; private set; }

			public bool LockOut { get; private set; }

			public static LockRequestMode Acquire => new LockRequestMode();

			public static LockRequestMode AcquireWithLockout => new LockRequestMode { LockOut = true };

			public static LockRequestMode AcquireSafe => new LockRequestMode { IsSafe = true };


			public static LockRequestMode AcquireSafeWithLockout => new LockRequestMode { IsSafe = true, LockOut = true };
		}

		private readonly ILogger _logger;
		private readonly ILockingService _lockingService;
		private bool _isDisposed = false;
		/// <summary>
		/// Monitor locks are reentrant, so nested paths such as InvokeInSafeLock → LockResourceSafe
		/// → DoLockResources re-enter it without deadlock.
		/// </summary>
		private readonly object _acquisationLock = new object();
		/// <summary>
		/// Target period of one refresh pass; the loop sleeps only the part of it left after the
		/// pass's work.
		/// </summary>
		private readonly TimeSpan _refreshCycleMs = TimeSpan.FromMilliseconds(1500);
		private readonly List<LockHandle> _handles = new List<LockHandle>();

		public LockManager(ILockingService lockingService)
		{
			_lockingService = lockingService;
			_logger = VelnoLin.Tools.Extensions.Logging.LoggerService.GetInstance().GetLogger(GetType());
			// The loop starts at once and runs until Dispose sets _isDisposed.
			ThreadPool.QueueUserWorkItem(state => RefreshThreadProc());
		}

		public event LockedOutEventHandler HandleLockingOut;
		public event LockedOutEventHandler HandleLockedOut;

		public IEnumerable<ILockLease> LockResource(params Guid[] resourceIds)
		{
			return DoLockResources(resourceIds, LockRequestMode.Acquire);
		}

		public IEnumerable<ILockLease> LockResourceSafe(params Guid[] resourceIds)
		{
			return DoLockResources(resourceIds, LockRequestMode.AcquireSafe);
		}

		public IEnumerable<ILockLease> LockResourceForceLockout(params Guid[] resourceIds)
		{
			return DoLockResources(resourceIds, LockRequestMode.AcquireWithLockout);
		}

		public IEnumerable<ILockLease> LockResourceSafeForceLockout(params Guid[] resourceIds)
		{
			return DoLockResources(resourceIds, LockRequestMode.AcquireSafeWithLockout);
		}

		/// <summary>
		/// A handle for the resource must already exist. This adds a safe lease, runs del, and then
		/// releases only that added lease, so the earlier lease stays.
		/// </summary>
		public void InvokeInSafeLock(Guid resourceId, Action del)
		{
			IEnumerable<ILockLease> leases;
			lock (_acquisationLock)
			{
				// Resource names are GUIDs in "D" format, the same form DoLockResources stores.
				if (_handles.FirstOrDefault(it => it.ResourceName == resourceId.ToString("D")) == null)
				{
					throw new LockException($"Lock has to be acquired before it can be used in safe context. Resource ID: {resourceId}");
				}

				leases = LockResourceSafe(resourceId).ToList();
				// An empty result means the service refused, because DoLockResources returns
				// leases only when every resource succeeds.
				if (!leases.Any())
				{
					throw new LockException($"Cannot safe lock resource with id {resourceId}");
				}
			}

			try
			{
				del();
			}
			finally
			{
				lock (_acquisationLock)
				{
					// Runs even if del throws; ReleaseLocks re-enters the lock it already holds.
					ReleaseLocks(leases);
				}
			}
		}

		public void ReleaseLocks(IEnumerable<ILockLease> leases)
		{
			lock (_acquisationLock)
			{
				// Pairs each lease with the handle holding it and skips leases no handle holds,
				// for example after a lockout. ToList fixes the pairs before unregistering changes
				// handle state.
				foreach (var handleLeasePair in leases.Select(lease =>
					new
					{
						Handle = _handles.FirstOrDefault(handle => handle.HasLease(lease)),
						Lease = lease
					})
					.Where(handleLeasePair => handleLeasePair.Handle != null)
					.ToList()) //to create another IEnumerable
				{
					handleLeasePair.Handle.UnregisterLease(handleLeasePair.Lease);
				}
				// Handles whose last lease was just removed are released at the service in one
				// call.
				CleanupAndReleaseUnusedHandles();
			}
		}

		public IEnumerable<AcquiredLock> GetLocks(LockQuery query)
		{
			Func<ResourceDto, AcquiredLock> selector = resourceDto =>
			{
				// Names that do not parse as GUIDs become Guid.Empty instead of being dropped.
				var resourceName = Guid.TryParse(resourceDto.Name, out var result) ? result : default(Guid);
				return new AcquiredLock(resourceName, resourceDto.Client.HasSafeLock ? AcquisitionMode.Safe : AcquisitionMode.Unsafe);
			};
			// Reads the service, not local handles, so other clients' locks are included.
			var allLocks = _lockingService.GetLocks();
			switch (query)
			{
				case LockQuery.All:
					return allLocks.Select(selector).ToList();
				case LockQuery.AllButNotMine:
					return allLocks.Where(resourceDto => resourceDto.Client.Id != _clientId).Select(selector).ToList();
				case LockQuery.OnlyMine:
					return allLocks.Where(resourceDto => resourceDto.Client.Id == _clientId).Select(selector).ToList();
				default:
					throw new ArgumentOutOfRangeException(nameof(query));
			}
		}

		public void Dispose()
		{
			lock (_acquisationLock)
			{
				_isDisposed = true;
				// Releases every held resource whatever its leases; the loop exits after seeing
				// _isDisposed.
				DoReleaseLocks(_handles.Select(lockHandle => lockHandle.ResourceName).ToArray());
				_handles.Clear();
			}
		}

		private void RefreshThreadProc()
		{
			while (!_isDisposed)
			{
				var now = DateTime.Now;
				lock (_acquisationLock)
				{
					try
					{
						// Runs first so lease-less handles are released instead of renewed.
						CleanupAndReleaseUnusedHandles();
						//cannot use a single request, as we could have both types of handles: safe and unsafe
						string[] unsafeHandles = _handles
							.Where(lockHandle => lockHandle.CurrentAcquisation == AcquisationMode.Unsafe)
							.Select(lockHandle => lockHandle.ResourceName)
							.ToArray();
						// An empty batch skips the service call.
						var unsafeRenewResult = unsafeHandles.Length == 0
							? new AcquisitionResult[0]
							: ExecuteService(() => _lockingService.RenewUnsafe(_clientId, unsafeHandles));

						string[] safeHandles = _handles
							.Where(lockHandle => lockHandle.CurrentAcquisation == AcquisationMode.Safe)
							.Select(lockHandle => lockHandle.ResourceName)
							.ToArray();
						var safeRenewResult = safeHandles.Length == 0
							? new AcquisitionResult[0]
							: ExecuteService(() => _lockingService.RenewSafe(_clientId, safeHandles));

						// Each failed renewal means that resource was lost. First throws when a
						// result names no local handle, which leads to the catch below.
						var failedResults = unsafeRenewResult.Concat(safeRenewResult)
							.Where(acquisitionResult => !acquisitionResult.Success)
							.Select(acquisitionResult => new
													{
														Handle = _handles.First(lockHandle => lockHandle.ResourceName == acquisitionResult.ResourceName),
														acquisitionResult.FriendlyName
													})
							.ToList();

						if (failedResults.Any())
						{
							DoHandleLockedOut(
								failedResults
									.Select(failedResult => new LockedOutResource(failedResult.Handle.ResourceName, failedResult.FriendlyName))
									.ToList()
							);
						}
					}
					catch (Exception ex)
					{
						// Any exception is treated as loss of every lock. All handles are cleared
						// and reported with a null friendly name.
						_logger.Warn(string.Format("Failed to release or renew lock handles due to: '{0}'", ex.Message), ex);
						var handles = _handles.ToList();
						_handles.Clear();
						DoHandleLockedOut(handles.Select(lockHandle => new LockedOutResource(lockHandle.ResourceName, null)).ToList());
					}
				}

				// Example: a 400 ms pass sleeps 1100 ms, and a pass over 1500 ms starts the next
				// one immediately.
				TimeSpan elapsed = DateTime.Now - now;
				TimeSpan sleepTimeSpan = _refreshCycleMs.Subtract(elapsed);
				if (sleepTimeSpan.Ticks > 0 && !_isDisposed)
				{
					Thread.Sleep(sleepTimeSpan);
				}
			}
		}

		/// <summary>
		/// Exceptions from del propagate to the caller; the timer only adds a warning when the call
		/// takes over two seconds.
		/// </summary>
		private T ExecuteService<T>(Func<T> del)
		{
			Stopwatch timer = new Stopwatch();
			timer.Start();
			T result = del();
			TimeSpan span = timer.Elapsed;
			if (span > TimeSpan.FromSeconds(2))
			{
				_logger.Warn(string.Format($"Executing a service method took much time. Elapsed: {span.TotalSeconds}s"));
			}
			return result;
		}

		/// <summary>
		/// Runs under _acquisationLock. Lost handles are removed synchronously, while the events
		/// fire on a task, outside the lock and off the refresh thread.
		/// </summary>
		private void DoHandleLockedOut(IReadOnlyCollection<LockedOutResource> lockedOutResources)
		{
			_logger.Warn(string.Format($"DoHandleLockedOut called. Deprived locks count: {lockedOutResources.Count}"));
			_handles.RemoveAll(lockHandle => lockedOutResources.Any(lockedOutResource => lockedOutResource.HandleResourceName == lockHandle.ResourceName));
			Task.Factory.StartNew(() =>
			{
				var deprivedLocks = lockedOutResources
					.Select(lockedOutResource =>
					{
						// Names that are not GUIDs are left out of the event payload.
						var isValidResource = Guid.TryParse(lockedOutResource.HandleResourceName, out var resourceGuid);
						return new
						{
							ResourceGuid = resourceGuid,
							ClientFriendlyName = lockedOutResource.FriendlyName,
							IsValidResource = isValidResource
						};
					})
					.Where(validatedResource => validatedResource.IsValidResource)
					.Select(validatedResource => new DeprivedLockInfo(validatedResource.ResourceGuid, validatedResource.ClientFriendlyName))
					.ToList();
				// Both events get the same list, with HandleLockingOut raised first.
				HandleLockingOut?.Invoke(deprivedLocks);
				HandleLockedOut?.Invoke(deprivedLocks);
			});
		}

		/// <summary>
		/// Removes lease-less handles locally, then releases them at the service in a single batch.
		/// </summary>
		private void CleanupAndReleaseUnusedHandles()
		{
			var handlesToRemove = _handles.Where(lockHandle => !lockHandle.HasLeases).ToList();
			foreach (var lockHandle in handlesToRemove)
			{
				_handles.Remove(lockHandle);
			}
			DoReleaseLocks(handlesToRemove.Select(lockHandle => lockHandle.ResourceName).ToArray());
		}

		private IEnumerable<ILockLease> DoLockResources(IEnumerable<Guid> resourceIds, LockRequestMode mode)
		{
			lock (_acquisationLock)
			{
				string[] handleNames = resourceIds.Select(guid => guid.ToString("D")).ToArray();
				AcquisitionResult[] acquisitionResults = mode.IsSafe
					? _lockingService.AcquireSafe(_clientId, handleNames, ClientFriendlyName, mode.LockOut)
					: _lockingService.AcquireUnsafe(_clientId, handleNames, ClientFriendlyName, mode.LockOut);
				// On full success, each result gets a lease on an existing or new handle, so
				// locking one resource repeatedly stacks leases on a single handle.
				if (acquisitionResults.All(acquisitionResult => acquisitionResult.Success))
				{
					var result = new List<ILockLease>();
					foreach (var acquisitionResult in acquisitionResults)
					{
						LockHandle lockHandle = _handles.FirstOrDefault(locHandle => locHandle.ResourceName == acquisitionResult.ResourceName);
						if (lockHandle == null)
						{
							lockHandle = new LockHandle(acquisitionResult.ResourceName);
							_handles.Add(lockHandle);
						}
						result.Add(lockHandle.RegisterLease(mode.IsSafe));
					}

					return result;
				}

				//release successful
				DoReleaseLocks(acquisitionResults.Where(acquisitionResult => acquisitionResult.Success)
					.Where(acquisitionResult => _handles.All(lockHandle => lockHandle.ResourceName != acquisitionResult.ResourceName))
					.Select(acquisitionResult => acquisitionResult.ResourceName).ToArray());
				// All-or-nothing: before this, resources acquired by this call and not already
				// held by a handle were released, so partial success leaves nothing held.
				return Enumerable.Empty<ILockLease>();
			}
		}

		private void DoReleaseLocks(string[] lockHandles)
		{
			// An empty array makes no service call, so callers may pass filtered results
			// unchecked.
			if (lockHandles.Length == 0)
			{
				return;
			}
			// Also locks when called from already locked paths; the lock is reentrant.
			lock (_acquisationLock)
			{
				_lockingService.Release(_clientId, lockHandles);
			}
		}
	}
}
