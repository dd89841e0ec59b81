using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.ChunkManagement.WebApi
{
    /// <summary>
    /// Serves the chunk service (files of the media share) to its clients.
    /// </summary>
    [RoutePrefix("chunk")]
    public class ChunkServiceController : DataServiceControllerBase<IChunkService>
    {
        public ChunkServiceController(IChunkService service, ISerializer serializer)
            : base(service, serializer)
        {
        }

        [HttpPost]
        [Route("{method}")]
        public Task<HttpResponseMessage> Post(string method, CancellationToken cancellationToken) => CallAsync(method, cancellationToken);
    }
}
