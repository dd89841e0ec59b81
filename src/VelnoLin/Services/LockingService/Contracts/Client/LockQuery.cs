/*
 * Filter passed to ILockManager.GetLocks: All, AllButNotMine or OnlyMine.
 */
namespace VelnoLin.Services.LockingService.Contracts.Client
{
    public enum LockQuery
    {
        All,
        AllButNotMine,
        OnlyMine
    }
}
