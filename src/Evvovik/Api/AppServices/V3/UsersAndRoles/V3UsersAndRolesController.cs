/*
 * Serves two read-only listings under v3: every role at v3/role and the active users at v3/user.
 * Both convert the data service results with the ToApiType extensions, so each role name passes
 * through the same mapping.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.Http;
using VelnoLin.Data.UserManagement.Contracts;
using Evvovik.Api.AppServices.V3.Types.UsersAndRoles;
namespace Evvovik.Api.AppServices.V3.UsersAndRoles
{
    [RoutePrefix("v3")]
    internal class V3UsersAndRolesController : ApiController
    {

        private readonly IUserDataService _userDataService;
        private readonly IRoleDataService _roleDataService;

        public V3UsersAndRolesController(IUserDataService userDataService, IRoleDataService roleDataService)
        {
            _userDataService = userDataService;
            _roleDataService = roleDataService;
        }

        [HttpGet]
        [Route("role")]
        [ActionName("Get")]
        [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "Properties, namespaces and methods don't share the same namespace in VB")]
        public RoleInfo[] GetRoles()
        {
            // Every role the service returns is listed. Names outside the known set all come back
            // as RoleInfo.Unknown, so that value can appear more than once.
            return _roleDataService.GetAll().Select(roleDto => roleDto.ToApiType()).ToArray();
        }

        [HttpGet]
        [Route("user")]
        [ActionName("Get")]
        [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "Properties, namespaces and methods don't share the same namespace in VB")]
        public UserInfo[] GetUsers()
        {
            // Inactive users are dropped before mapping. Each remaining user's role list is
            // converted the same way as in GetRoles.
            return _userDataService.GetAll().Where(userDto => userDto.IsActive).Select(userDto => userDto.ToApiType()).ToArray();
        }
    }
}
