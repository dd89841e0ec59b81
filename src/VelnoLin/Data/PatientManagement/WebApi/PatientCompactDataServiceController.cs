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
    /// Serves the patient data service to its clients.
    /// </summary>
    [RoutePrefix("patientcompact")]
    public class PatientCompactDataServiceController : DataServiceControllerBase<IPatientCompactDataService>
    {
        public PatientCompactDataServiceController(IPatientCompactDataService service, ISerializer serializer)
            : base(service, serializer)
        {
        }

        [HttpPost]
        [Route("{method}")]
        public Task<HttpResponseMessage> Post(string method, CancellationToken cancellationToken) => CallAsync(method, cancellationToken);
    }
}
