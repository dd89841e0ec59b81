using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// The client side of the read-write lock service: registers this process at the service under a
    /// name, acquires and releases its locks there and keeps the locks it holds (its local locks).
    /// </summary>
    public interface ILockManager
    {
        /// <summary>
        /// Raised when the local locks or, for subscribed patients, other clients' locks changed.
        /// </summary>
        event EventHandler<EventArgs> LocalLocksChanged;

        event EventHandler<EventArgs> IsRegisteredChanged;

        /// <summary>
        /// The registered name, "client::=process::=lock manager"; the owner of this manager's locks.
        /// </summary>
        string Name { get; }

        bool IsRunning { get; }

        bool IsFaulted { get; }

        bool IsDisposed { get; }

        bool IsServiceRunning { get; }

        bool IsServiceFaulted { get; }

        bool IsServiceDisposed { get; }

        bool IsRegistered { get; }

        /// <summary>
        /// Creates the client id and registers it with the given lock manager name at the service.
        /// </summary>
        void Initialize(string name);

        /// <summary>
        /// The server connection came back (registers again) or went away.
        /// </summary>
        void HandleServerConnectionStateChanged(bool isConnected);

        void AcquireLock(LockRequest lockRequest);

        void AcquireLocks(IEnumerable<LockRequest> lockRequests);

        void ReleaseLock(LockRequest lockRequest);

        void ReleaseLocks(IEnumerable<LockRequest> lockRequests);

        /// <summary>
        /// The held locks of the scope for the given objects (all objects if null); what is known
        /// locally when the service cannot be asked.
        /// </summary>
        IEnumerable<LockInfo> TryGetHeldLocks(LockOwnerScope lockOwnerScope, IEnumerable<Guid> instanceIds);

        /// <summary>
        /// Reads the local locks again from the service.
        /// </summary>
        Task UpdateHeldLocksAsync(CancellationToken cancellationToken);

        void SubscribeToLockNotifications(Guid? patientGuid);

        Task SubscribeToLockNotificationsAsync(Guid? patientGuid, CancellationToken cancellationToken);

        void UnsubscribeFromLockNotifications(Guid? patientGuid);

        Task UnsubscribeFromLockNotificationsAsync(Guid? patientGuid, CancellationToken cancellationToken);
    }
}
