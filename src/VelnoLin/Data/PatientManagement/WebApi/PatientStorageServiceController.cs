using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.PatientManagement.Contracts;

namespace VelnoLin.Data.PatientManagement.WebApi
{
    /// <summary>
    /// Serves the patient storage service to its clients.
    /// </summary>
    [RoutePrefix("patientstorage")]
    public class PatientStorageServiceController : DataServiceControllerBase<IPatientStorageService>
    {
        public PatientStorageServiceController(IPatientStorageService service, ISerializer serializer)
            : base(service, serializer)
        {
        }

        [HttpPost]
        [Route("{method}")]
        public Task<HttpResponseMessage> Post(string method, CancellationToken cancellationToken) => CallAsync(method, cancellationToken);
    }
}
