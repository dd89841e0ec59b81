/*
 * Maps user and role data objects to the API's user and role types. Each role is mapped through
 * the role overload below, so users and role listings share one name mapping.
 */
using System.Linq;
using VelnoLin.Data.Dto;
using Evvovik.Api.AppServices.V3.Types.UsersAndRoles;
namespace Evvovik.Api.AppServices.V3.UsersAndRoles
{
    internal static class Extensions
    {
        public static UserInfo ToApiType(this VelnoLin.Data.Dto.UserDto userDto) {
            return new UserInfo()
            {
                FirstName = userDto.FirstName,
                LastName = userDto.LastName,
                Guid = userDto.Guid,
                Roles = userDto.Roles.Select(ToApiType).ToArray()
            };
        }

        public static RoleInfo ToApiType(this RoleDto roleDto)
        {
            // Matching is exact and case-sensitive. Any other name, including a null one, falls to
            // default and becomes RoleInfo.Unknown rather than failing.
            switch (roleDto.RoleName)
            {
                case "Doctor":
                    return RoleInfo.Doctor;
                case "DentalAssistant":
                    return RoleInfo.DentalAssistant;
                case "RadiologyTech":
                    return RoleInfo.RadiologyTech;
                default:
                    return RoleInfo.Unknown;
            }
        }
    }
}
