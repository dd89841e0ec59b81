/*
 * Describes a user by first and last name, assigned roles and a Guid id.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.UsersAndRoles
{
    public class UserInfo
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public RoleInfo[] Roles { get; set; }

        public Guid Guid { get; set; }
    }
}
