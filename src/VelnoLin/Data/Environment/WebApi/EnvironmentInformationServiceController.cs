using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Environment.Contracts;

namespace VelnoLin.Data.Environment.WebApi
{
    /// <summary>
    /// Serves the environment information service to its clients.
    /// </summary>
    [RoutePrefix("environment")]
    public class EnvironmentInformationServiceController : DataServiceControllerBase<IEnvironmentInformationService>
    {
        public EnvironmentInformationServiceController(IEnvironmentInformationService service, ISerializer serializer)
            : base(service, serializer)
        {
        }

        [HttpPost]
        [Route("{method}")]
        public Task<HttpResponseMessage> Post(string method, CancellationToken cancellationToken) => CallAsync(method, cancellationToken);
    }
}
