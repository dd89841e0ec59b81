using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// The locker locks guids by lock type. It does not deal with actual Lock Types, just pass them along.
    /// </summary>
    public interface ILocker : IDisposable
    {
        /// <summary>
        /// IsRunning and IsFaulted describe the locker itself; the IsService pair describes the
        /// lock service.
        /// </summary>
        bool IsRunning { get; }
        bool IsFaulted { get; }

        bool IsServiceRunning { get; }
        bool IsServiceFaulted { get; }

        /// <summary>
        /// Returns true if this locker has been connected to the server with <see cref="ILocker.SubscribeToLockNotifications"/>
        /// </summary>
        bool IsRegistered { get; }

        /// <summary>
        /// These two values set how often and how far apart acquisition is retried. For example, 3
        /// tries with a 500 ms wait before each retry spend about 1 s waiting in total.
        /// </summary>
        int NumberOfLockAcquisitionTries { get; }
        int MillisecondsToWaitBeforeRetry { get; }
        string Name { get; }

        bool IsDisposed { get; }

        /// <summary>
        /// Returnes all the held locks for the given GUIDs for the specified scpoe, where all non given GUIDs are ignored even if they have locks.
        /// </summary>
        IList<ILockInfo> GetHeldLocks(IEnumerable<Guid> guids, LockOwnerScope lockOwnerScope);

        /// <summary>
        /// Returns all held locks for the given scope.
        /// </summary>
        IList<ILockInfo> GetHeldLocks(LockOwnerScope lockOwnerScope);

        /// <summary>
        /// Returnes all the held locks for the given GUIDs, where all non given GUIDs are ignored even if they have locks.
        /// </summary>
        IList<ILockInfo> GetHeldLocks(IEnumerable<Guid> guids);

        /// <summary>
        /// Acquires a lock.
        /// </summary>
        /// <param name="lockRequests">An enumerable of lock requests to acquire</param>
        void AcquireLocks(IEnumerable<LockRequest> lockRequests);
        
        /// <summary>
        /// Acquires a lock.
        /// </summary>
        /// <param name="lockRequest">A lock requests to acquire</param>
        void AcquireLock(LockRequest lockRequest);

        /// <summary>
        /// Releases locks.
        /// <param name="lockRequests">An enumerable of lock requests to release.</param>
        /// </summary>
        void ReleaseLocks(IEnumerable<LockRequest> lockRequests);

        /// <summary>
        /// Releases locks.
        /// <param name="lockRequest">A lock request to release.</param>
        /// </summary>
        void ReleaseLock(LockRequest lockRequest);

        /// <summary>
        /// Checks whether a Medium/MediaContainer is write locked.
        /// </summary>
        /// <param name="mediumGuid">The Medium's Guid</param>
        /// <returns>true if the passed media is write locked</returns>
        (bool isWriteLocked, ILockInfo lockInfo) IsMediumWriteLocked(Guid mediumGuid);
        
        /// <summary>
        /// Registers as client and subscribes to lock wise notifications.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token</param>
        /// <param name="patientGuid">[D] The current patient guid, if nothing is currently opened we just give it the serverGuid</param>
        /// <remarks>
        /// Must be called after the locker is initialized.
        /// </remarks>
        Task SubscribeToLockNotificationsAsync(Guid? patientGuid, CancellationToken cancellationToken);
        
        /// <summary>
        /// Registers as client and subscribes to lock wise notifications.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token</param>
        /// <param name="patientGuid">[D] The current patient guid, if nothing is currently opened we just give it the serverGuid</param>
        /// <remarks>
        /// Must be called after the locker is initialized.
        /// </remarks>
        void SubscribeToLockNotifications(Guid? patientGuid);

        /// <summary>
        /// Unsubscribes from notifications and removes all locks of this client from the server.
        /// </summary>
        /// <param name="patientGuid">[D] The current patient guid, if nothing is currently opened we just give it the serverGuid</param>
        void UnsubscribeFromLockNotifications(Guid? patientGuid);
        
        /// <summary>
        /// Unsubscribes from notifications and removes all locks of this client from the server.
        /// </summary>
        /// <param name="patientGuid">[D] The current patient guid, if nothing is currently opened we just give it the serverGuid</param>
        Task UnsubscribeFromLockNotificationsAsync(Guid? patientGuid, CancellationToken cancellationToken);
        
        /// <summary>
        /// Instantiates the locker, only needs to be called once
        /// </summary>
        /// <param name="name"></param>
        void Initialize(string name);

        /// <summary>
        /// Acquires the lock, runs the code given in the contructor and then releases the locks. If the constructor is 
        /// Uses a ManualResetEvent to wait until the lock becomes available.
        /// </summary>
        ILockContainer Acquire(IEnumerable<LockRequest> requests);
        
        /// <summary>
        /// Acquires the lock, runs the code given in the contructor and then releases the locks. If the constructor is 
        /// Uses a ManualResetEvent to wait until the lock becomes available.
        /// </summary>
        Task<ILockContainer> AcquireAsync(IEnumerable<LockRequest> requests, CancellationToken cancellationToken = default);

        /// <summary>
        /// Acquires the lock, runs the code given in the contructor and then releases the locks. If the constructor is 
        /// Uses a ManualResetEvent to wait until the lock becomes available.
        /// </summary>
        ILockContainer Acquire(LockRequest request);
        
        /// <summary>
        /// Acquires the lock, runs the code given in the contructor and then releases the locks. If the constructor is 
        /// Uses a ManualResetEvent to wait until the lock becomes available.
        /// </summary>        
        Task<ILockContainer> AcquireAsync(LockRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Checks if a lock can be acquired
        /// </summary>
        /// <returns>True if a lock can be acquired</returns>
        bool CanAcquire(Guid guid, LockLevel level);

        /// <summary>
        /// Checks if a lock can be acquired
        /// </summary>
        /// <returns>True if a lock can be acquired</returns>
        bool CanAcquire(IEnumerable<Guid> guids, LockLevel level);

        /// <summary>
        /// Turns held-lock information back into requests, for example to release or reacquire the
        /// same locks.
        /// </summary>
        LockRequest ToLockRequest(ILockInfo lockInfo);
        IEnumerable<LockRequest> ToLockRequestEnumerable(IEnumerable<ILockInfo> lockInfos);

        string Dump(IEnumerable<LockRequest> lockRequests, string msg);

        /// <summary>
        /// Takes the client id as a string, apparently in the same form as ILockInfo.Owner.
        /// </summary>
        void DeregisterClient(string clientId);

        /// <see cref="IServerModel.UpdateHeldLocksAsync"/>
        Task UpdateHeldLocksAsync(CancellationToken cancellationToken);
    }
}
