/*
 * Extends the user manager contract with three fixed role objects and conversions in both
 * directions between role objects and RoleNames values.
 */
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.UserManagement
{
    public interface IUserManagerInternal : IUserManager
    {
        RoleDto Doctor { get; }

        RoleDto RadiologyTech { get; }

        RoleDto DentalAssistant { get; }

        RoleDto EnumToDto(RoleNames roleNames);

        RoleNames DtoToEnum(RoleDto roleDto);
    }
}
