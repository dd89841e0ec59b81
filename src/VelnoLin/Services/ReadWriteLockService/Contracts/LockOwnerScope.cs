using System;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// Whose held locks a query returns: those of the asking lock manager, those of all others, or all.
    /// </summary>
    [Flags]
    public enum LockOwnerScope
    {
        Mine = 1,

        Others = 2,

        All = Mine | Others
    }
}
