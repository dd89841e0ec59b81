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
    /// The role data service of the server, reached over HTTP.
    /// </summary>
    public class RoleDataServiceClient : DataServiceBaseClient<RoleDto>, IRoleDataService
    {
        public RoleDataServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "role")
        {
        }

        public RoleDto GetUserRoleByName(string roleName) =>
            Invoke<RoleDto>(nameof(GetUserRoleByName), roleName);
    }
}
