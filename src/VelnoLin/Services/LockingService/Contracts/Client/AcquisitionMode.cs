/*
 * Lock mode stored on each AcquiredLock: Unsafe (0) or Safe (1).
 */
namespace VelnoLin.Services.LockingService.Contracts.Client
{
    public enum AcquisitionMode
    {
        Unsafe,
        Safe
    }
}
