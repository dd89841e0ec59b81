namespace Evvovik.Api.AppServices.V5.Types.UsersAndRoles
{
    /// <summary>
    /// Unknown is last of the staff roles, not zero, so an unset value reads as Doctor. The
    /// attending doctor of a patient carries the user roles of the role table after them.
    /// </summary>
    public enum RoleInfo
    {
        Doctor,
        DentalAssistant,
        RadiologyTech,
        Unknown,
        User,
        Administrator,
        DataOwner,
        ComputerSystemInstance
    }
}
