/*
 * Serves user lookups to API callers by querying the user manager and wrapping each returned model
 * in a UserSummary. Get fetches one user by GUID, and FindActiveUsers first turns an API role into
 * a role-name filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.DomainModel
{
    internal class UserGateway : IUserGateway
    {
        private readonly IUserManager _userManager;

        public UserGateway(IUserManager userManager)
        {
            _userManager = userManager;
        }

        public IUserSummary Get(Guid userGuid)
        {
            var userModel = _userManager.GetUserModel(userGuid);
            return new UserSummary(userModel);
        }

        public IReadOnlyCollection<IUserSummary> FindActiveUsers(UserRole role)
        {
            RoleNames roleNames;
            // Dental assistants and radiology techs have their own role name. Every other role,
            // including any added later, is searched as doctor.
            switch (role)
            {
                case UserRole.DentalAssistant:
                    roleNames = RoleNames.DentalAssistant;
                    break;
                case UserRole.RadiologyTech:
                    roleNames = RoleNames.RadiologyTech;
                    break;
                default:
                    roleNames = RoleNames.Doctor;
                    break;
            }
            // ToList runs the query at once, so the result is a fresh list that later manager
            // changes do not alter, and no match gives an empty list.
            return _userManager.GetActiveUserModelsByRoleName(roleNames).Select(it => new UserSummary(it)).ToList();
        }
    }
}
