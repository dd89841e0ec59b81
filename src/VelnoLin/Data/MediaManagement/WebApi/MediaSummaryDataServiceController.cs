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
    /// Serves the media summary data service to its clients.
    /// </summary>
    [RoutePrefix("mediasummary")]
    public class MediaSummaryDataServiceController : DataServiceControllerBase<IMediaSummaryDataService>
    {
        public MediaSummaryDataServiceController(IMediaSummaryDataService service, ISerializer serializer)
            : base(service, serializer)
        {
        }

        [HttpPost]
        [Route("{method}")]
        public Task<HttpResponseMessage> Post(string method, CancellationToken cancellationToken) => CallAsync(method, cancellationToken);
    }
}
