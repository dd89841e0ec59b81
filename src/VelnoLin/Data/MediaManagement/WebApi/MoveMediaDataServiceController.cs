using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement.WebApi
{
    /// <summary>
    /// Serves the move media data service to its clients.
    /// </summary>
    [RoutePrefix("movemedia")]
    public class MoveMediaDataServiceController : DataServiceControllerBase<IMoveMediaDataService>
    {
        public MoveMediaDataServiceController(IMoveMediaDataService service, ISerializer serializer)
            : base(service, serializer)
        {
        }

        [HttpPost]
        [Route("{method}")]
        public Task<HttpResponseMessage> Post(string method, CancellationToken cancellationToken) => CallAsync(method, cancellationToken);
    }
}
