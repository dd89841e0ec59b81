/*
 * HTTPS-only Web API controller under v5 that returns every role and every active user from the
 * data services. Each DTO is converted to its API type by the UsersAndRoles extension methods.
 */
using System.Linq;
using System.Web.Http;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.Authentication;
using ApiUsersAndRoles = Evvovik.Api.AppServices.V5.Types.UsersAndRoles;
using DataAccessUsersAndRoles = VelnoLin.Data.Dto;

namespace Evvovik.Api.AppServices.V5.UsersAndRoles
{
  [RoutePrefix("v5")]
  [SidexisLinkAuthenticator("FooBar")]
  [RequireHttps]
  public class V5UsersAndRolesController : ApiController
  {
    private readonly IUserDataService _userDataService;
    private readonly IRoleDataService _roleDataService;

    public V5UsersAndRolesController(IUserDataService userDataService, IRoleDataService roleDataService)
    {
      _userDataService = userDataService;
      _roleDataService = roleDataService;
    }

    [Route("role"), ActionName("Get"), HttpGet]
    public ApiUsersAndRoles.RoleInfo[] GetRoles()
    {
      // A role with an unrecognized name comes out as Unknown, so the array can hold several
      // Unknown entries.
      return _roleDataService.GetAll().Select(roleDto => roleDto.ToApiType()).ToArray();
    }

    [Route("user"), ActionName("Get"), HttpGet]
    public ApiUsersAndRoles.UserInfo[] GetUsers()
    {
      // Inactive users are dropped before conversion. The roles of the remaining users are passed
      // through without filtering.
      return _userDataService.GetAll().Where(userDto => userDto.IsActive).Select(userDto => userDto.ToApiType()).ToArray();
    }
  }
}
