using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Environment.Contracts;

namespace VelnoLin.Data.Environment.Client
{
    /// <summary>
    /// The environment information service of the server, reached over HTTP.
    /// </summary>
    public class EnvironmentInformationServiceClient : DataServiceClientBase, IEnvironmentInformationService
    {
        public EnvironmentInformationServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "environment")
        {
        }
    }
}
