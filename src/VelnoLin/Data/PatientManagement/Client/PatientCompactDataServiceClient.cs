using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.PatientManagement.Client
{
    /// <summary>
    /// The patient data service of the server, reached over HTTP.
    /// </summary>
    public class PatientCompactDataServiceClient : DataServiceClientBase, IPatientCompactDataService
    {
        public PatientCompactDataServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "patientcompact")
        {
        }

        public Task<PatientCompactDto> TryGetPatientAsync(int patientKey, CancellationToken cancellationToken = default) =>
            InvokeAsync<PatientCompactDto>(nameof(TryGetPatientAsync), cancellationToken, patientKey);

        public Task<PatientCompactDto> TryGetPatientAsync(Guid patientGuid, CancellationToken cancellationToken = default) =>
            InvokeAsync<PatientCompactDto>(nameof(TryGetPatientAsync), cancellationToken, patientGuid);

        public Task<IEnumerable<PatientSliderData>> GetSliderDataAsync(IQueryList query, string letterGroupColumn, bool orderByDescending, CancellationToken cancellationToken = default) =>
            InvokeAsync<IEnumerable<PatientSliderData>>(nameof(GetSliderDataAsync), cancellationToken, query, letterGroupColumn, orderByDescending);

        public Task<int> GetPatientCountAsync(IQueryList query, CancellationToken cancellationToken = default) =>
            InvokeAsync<int>(nameof(GetPatientCountAsync), cancellationToken, query);

        public Task<IEnumerable<PatientCompactDto>> GetPatientsAsync(int fromIndex, int count, IQueryList query, CancellationToken cancellationToken = default) =>
            InvokeAsync<IEnumerable<PatientCompactDto>>(nameof(GetPatientsAsync), cancellationToken, fromIndex, count, query);

        public Task<PatientCompactDto> TryGetPatientAtIndexAsync(int index,IQueryList query, CancellationToken cancellationToken = default) =>
            InvokeAsync<PatientCompactDto>(nameof(TryGetPatientAtIndexAsync), cancellationToken, index, query);

        public Task<int> GetIndexOfPatientAsync(Guid patient, IQueryList query, CancellationToken cancellationToken = default) =>
            InvokeAsync<int>(nameof(GetIndexOfPatientAsync), cancellationToken, patient, query);

        public Task<IEnumerable<Guid>> GetPatientGuidsAsync(int fromIndex, int pageSize, IQueryList query, CancellationToken cancellationToken = default) =>
            InvokeAsync<IEnumerable<Guid>>(nameof(GetPatientGuidsAsync), cancellationToken, fromIndex, pageSize, query);
    }
}
