using System;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// A scope for querying locks from the server
    /// </summary>
    [Flags]
    public enum LockOwnerScope
    {
        /// <summary>
        /// Query locks held by this instance
        /// </summary>
        Mine = 1,

        /// <summary>
        /// Query locks held by any other instance
        /// </summary>
        Others = 2,

        /// <summary>
        /// Query locks held by this and any other instance
        /// </summary>
        All = Mine | Others
    }
}
