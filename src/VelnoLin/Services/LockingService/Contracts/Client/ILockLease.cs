namespace VelnoLin.Services.LockingService.Contracts.Client
{
    /// <summary>
    /// One lease of a locked resource, as ILockManager hands it out; the caller keeps it while it
    /// needs the lock and passes it back to ReleaseLocks.
    /// </summary>
    public interface ILockLease
    {
        /// <summary>
        /// True, if the lease was taken in safe mode.
        /// </summary>
        bool IsSafeLease { get; }
    }
}
