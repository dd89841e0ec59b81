namespace Evvovik.Api.AppServices.V3.Types.UsersAndRoles
{
    /// <summary>
    /// Unknown is last, not zero, so an unset value reads as Doctor.
    /// </summary>
    public enum RoleInfo
    {
        Doctor,
        DentalAssistant,
        RadiologyTech,
        Unknown
    }
}
