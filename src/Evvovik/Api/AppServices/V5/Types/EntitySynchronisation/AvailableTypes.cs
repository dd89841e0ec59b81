using System;

namespace Evvovik.Api.AppServices.V5.Types.EntitySynchronisation
{
    /// <summary>
    /// OrderType is 3, which equals PatientType | MediaType, so the values do not combine as
    /// separate flags; test them with equality, not HasFlag. The names are sent as the type name.
    /// </summary>
    [Flags]
    public enum AvailableTypes
    {
        PatientType   = 1,
        MediaType     = 2,
        OrderType     = 3,
        FindingType   = 4,
        ModelIdLandmarkMapping = 5,

        None          = 1 << 28
    }

    /// <summary>
    /// Undefined is the zero value, so an unset field reads as Undefined rather than Add.
    /// </summary>
    public enum ChangeOperationType
    {
        Undefined,
        Add,
        Update,
        Delete,
        Finalize
    }

    public enum CallbackAuthenticationMethod
    {
        None,
        BasicAuthentication
    }
}
