using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.UserManagement.Contracts;

namespace VelnoLin.Data.UserManagement.WebApi
{
    /// <summary>
    /// Serves the role data service to its clients.
    /// </summary>
    [RoutePrefix("role")]
    public class RoleDataServiceController : DataServiceControllerBase<IRoleDataService>
    {
        public RoleDataServiceController(IRoleDataService service, ISerializer serializer)
            : base(service, serializer)
        {
        }

        [HttpPost]
        [Route("{method}")]
        public Task<HttpResponseMessage> Post(string method, CancellationToken cancellationToken) => CallAsync(method, cancellationToken);
    }
}
