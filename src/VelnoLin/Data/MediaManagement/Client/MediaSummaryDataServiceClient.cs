using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// The media summary data service of the server, reached over HTTP.
    /// </summary>
    public class MediaSummaryDataServiceClient : DataServiceClientBase, IMediaSummaryDataService
    {
        public MediaSummaryDataServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "mediasummary")
        {
        }
    }
}
