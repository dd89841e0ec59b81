using System.Net.Http;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// The move media data service of the server, reached over HTTP.
    /// </summary>
    public class MoveMediaDataServiceClient : DataServiceClientBase, IMoveMediaDataService
    {
        public MoveMediaDataServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "movemedia")
        {
        }

        public bool MoveMediaToPatient(MediaBaseDto mediaToMove, int targetPatientKey, bool isViewSetElement) =>
            Invoke<bool>(nameof(MoveMediaToPatient), mediaToMove, targetPatientKey, isViewSetElement);
    }
}
