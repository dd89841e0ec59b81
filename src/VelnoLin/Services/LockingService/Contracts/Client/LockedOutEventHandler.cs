/*
 * Callback type for both ILockManager lockout events, which receive every affected lock in one
 * call.
 */
using System.Collections.Generic;

namespace VelnoLin.Services.LockingService.Contracts.Client
{
    public delegate void LockedOutEventHandler(IEnumerable<DeprivedLockInfo> deprivedLocks);
}
