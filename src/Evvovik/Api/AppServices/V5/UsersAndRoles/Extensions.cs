/*
 * Maps user and role data DTOs to their V5 API counterparts. A user's roles are converted one by
 * one through the role overload.
 */
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using ApiUsersAndRoles = Evvovik.Api.AppServices.V5.Types.UsersAndRoles;

namespace Evvovik.Api.AppServices.V5.UsersAndRoles
{
  internal static class Extensions
  {
    public static ApiUsersAndRoles.UserInfo ToApiType(this UserDto userDto)
    {
      return new ApiUsersAndRoles.UserInfo()
      {
        FirstName = userDto.FirstName,
        LastName = userDto.LastName,
        Guid = userDto.Guid,
        Roles = userDto.Roles.Select(ToApiType).ToArray()
      };
    }

    public static ApiUsersAndRoles.RoleInfo ToApiType(this RoleDto roleDto)
    {
      // Names must match exactly, case included. Any other name, null included, falls to the
      // default branch and becomes Unknown rather than throwing.
      switch (roleDto.RoleName)
      {
      case "Doctor":
        return ApiUsersAndRoles.RoleInfo.Doctor;
      case "DentalAssistant":
        return ApiUsersAndRoles.RoleInfo.DentalAssistant;
      case "RadiologyTech":
        return ApiUsersAndRoles.RoleInfo.RadiologyTech;
      default:
        return ApiUsersAndRoles.RoleInfo.Unknown;
      }
    }
  }
}
