using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Client;
using VelnoLin.Data.UserManagement.Contracts;

namespace VelnoLin.Data.UserManagement.Client
{
    /// <summary>
    /// The user data service of the server, reached over HTTP.
    /// </summary>
    public class UserDataServiceClient : DataServiceBaseClient<UserDto>, IUserDataService
    {
        public UserDataServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "user")
        {
        }

        public IList<UserDto> GetUsersByRole(RoleDto roleDto) =>
            Invoke<IList<UserDto>>(nameof(GetUsersByRole), roleDto);

        public IList<UserDto> GetUsersByName(string firstName, string lastName, bool includeDeleted = false) =>
            Invoke<IList<UserDto>>(nameof(GetUsersByName), firstName, lastName, includeDeleted);

        public IList<UserDto> GetUsersByRoleName(string roleName) =>
            Invoke<IList<UserDto>>(nameof(GetUsersByRoleName), roleName);

        public IList<UserDto> GetActiveUsersByRoleName(string roleName) =>
            Invoke<IList<UserDto>>(nameof(GetActiveUsersByRoleName), roleName);
    }
}
