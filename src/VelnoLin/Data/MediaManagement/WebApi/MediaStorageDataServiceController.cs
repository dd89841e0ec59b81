using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement.WebApi
{
    /// <summary>
    /// Serves the media storage data service to its clients.
    /// </summary>
    [RoutePrefix("mediastorage")]
    public class MediaStorageDataServiceController : DataServiceControllerBase<IMediaStorageDataService>
    {
        private readonly IMediaStorageInfoFactory _mediaStorageInfoFactory;

        public MediaStorageDataServiceController(IMediaStorageDataService service, ISerializer serializer, IMediaStorageInfoFactory mediaStorageInfoFactory)
            : base(service, serializer)
        {
            _mediaStorageInfoFactory = mediaStorageInfoFactory;
        }

        [HttpPost]
        [Route("{method}")]
        public Task<HttpResponseMessage> Post(string method, CancellationToken cancellationToken) => CallAsync(method, cancellationToken);

        /// <summary>
        /// A medium to save comes as its description, file and preview; the service takes them as one storage info.
        /// </summary>
        protected override async Task<object> InvokeAsync(string method, object[] arguments, CancellationToken cancellationToken)
        {
            if (method != nameof(IMediaStorageDataService.SaveAsync))
            {
                return await base.InvokeAsync(method, arguments, cancellationToken).ConfigureAwait(false);
            }

            var preview = arguments[3] as byte[];
            using (var mediaStorageInfo = _mediaStorageInfoFactory.Create((MediaBaseDto)arguments[0], new MemoryStream((byte[])arguments[1]), (string)arguments[2],
                       preview == null ? null : new MemoryStream(preview), (string)arguments[4]))
            {
                return await Service.SaveAsync(mediaStorageInfo, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
