using System;
using System.Collections.Generic;

namespace VelnoLin.Services.LockingService.Contracts.Client
{
    /// <summary>
    /// Client-side facade over the locking service. The LockResource variants take a params array,
    /// so one call may pass zero, one or many Guids. Each variant returns only the leases it
    /// actually obtained, which may be fewer than requested, so callers must inspect the result
    /// rather than assume every resource is locked. Leases returned here are the handles that
    /// ReleaseLocks expects later. GetLocks filters by owner through LockQuery, and its results
    /// report each lock's mode as an AcquiredLock.
    /// </summary>
    public interface ILockManager
    {
        /// <summary>
        /// Event with a list of all locks that are in the process of being removed due to an inbound unsafe acquire call, and after 
        /// the allotted timeframe has been exceeded.  If set, listeners will have a specified time to release the resource or lose it.
        /// </summary>
        event LockedOutEventHandler HandleLockingOut;

        /// <summary>
        /// Event with a list of all the locks the calling service has lost due to another service acquiring them with an acquire call.  If set, listeners 
        /// will be informed of each and all the locks they have lost in one list.
        /// </summary>
        event LockedOutEventHandler HandleLockedOut;

        /// <summary>
        /// Attempts to lock the passed resource collection.  This method will return the locks that it acquired.
        /// </summary>
        IEnumerable<ILockLease> LockResource(params Guid[] resourceIds);

        /// <summary>
        /// Attempts to lock the passed resource collection in safe mode.  This method will return the locks that it acquired.
        /// </summary>
        IEnumerable<ILockLease> LockResourceSafe(params Guid[] resourceIds);

        /// <summary>
        /// Attempts to lock the passed resource collection, forcing out other holders.  This method will return the locks that it acquired.
        /// </summary>
        IEnumerable<ILockLease> LockResourceForceLockout(params Guid[] resourceIds);

        /// <summary>
        /// Attempts to lock the passed resource collection in safe mode, forcing out other holders.  This method will return the locks that it acquired.
        /// </summary>
        IEnumerable<ILockLease> LockResourceSafeForceLockout(params Guid[] resourceIds);

        /// <summary>
        /// Does a safe lock of the specified resource, and releases it after the passwd del executes.
        /// </summary>
        void InvokeInSafeLock(Guid resourceId, Action del);

        /// <summary>
        /// Releases all the locks representing the resource lock.
        /// </summary>
        void ReleaseLocks(IEnumerable<ILockLease> leases);

        /// <summary>
        /// Gets the locks that match the specified query.
        /// </summary>
        IEnumerable<AcquiredLock> GetLocks(LockQuery query);
    }
}
