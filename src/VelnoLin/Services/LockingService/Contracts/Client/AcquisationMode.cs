/*
 * Two-value lock mode enum: Unsafe is 0, Safe is 1.
 */
namespace VelnoLin.Services.LockingService.Contracts.Client
{
    public enum AcquisationMode
    {
        Unsafe,
        Safe
    }
}
