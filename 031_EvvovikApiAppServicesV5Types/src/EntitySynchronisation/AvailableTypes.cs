using System;

namespace Evvovik.Api.AppServices.V5.Types.EntitySynchronisation
{
    /// <summary>
    /// Order is 3, which equals Patient | MediaBase, so the values do not combine as separate
    /// flags; test them with equality, not HasFlag.
    /// </summary>
    [Flags]
    public enum AvailableTypes
    {
        Patient       = 1,
        MediaBase     = 2,
        Order         = 3,
        Finding       = 4,

        Undefined     = 1 << 28
    }

    /// <summary>
    /// Undefined is the zero value, so an unset field reads as Undefined rather than Created.
    /// </summary>
    public enum ChangeOperationType
    {
        Undefined,
        Created,
        Updated,
        Deleted,
    }

    public enum CallbackAuthenticationMethod
    {
        None,
        Basic
    }
}
