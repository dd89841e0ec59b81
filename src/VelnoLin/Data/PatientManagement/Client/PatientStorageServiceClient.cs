using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;

namespace VelnoLin.Data.PatientManagement.Client
{
    /// <summary>
    /// The patient storage service of the server, reached over HTTP.
    /// </summary>
    public class PatientStorageServiceClient : DataServiceClientBase, IPatientStorageService
    {
        public PatientStorageServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "patientstorage")
        {
        }

        public Task<PatientPDataPathOperationResultDto> GetPDataPathAsync(Guid patientGuid, CancellationToken cancellationToken = default) =>
            InvokeAsync<PatientPDataPathOperationResultDto>(nameof(GetPDataPathAsync), cancellationToken, patientGuid);

        public Task<PatientImagePathInfoDto> TryGetPatientImagePathAsync(Guid patientGuid, CancellationToken cancellationToken = default) =>
            InvokeAsync<PatientImagePathInfoDto>(nameof(TryGetPatientImagePathAsync), cancellationToken, patientGuid);

        public Task<Stream> TryLoadPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken = default) =>
            InvokeAsync<Stream>(nameof(TryLoadPatientImageAsync), cancellationToken, patientGuid);

        public Task SavePatientImageAsync(Guid patientGuid, Stream patientImage, CancellationToken cancellationToken = default) =>
            InvokeAsync(nameof(SavePatientImageAsync), cancellationToken, patientGuid, patientImage);

        public Task<PatientCompactOperationResultDto> SoftDeletePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default) =>
            InvokeAsync<PatientCompactOperationResultDto>(nameof(SoftDeletePatientCascadeAsync), cancellationToken, patientGuid);

        public Task<PatientCompactOperationResultDto> SoftRestorePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default) =>
            InvokeAsync<PatientCompactOperationResultDto>(nameof(SoftRestorePatientCascadeAsync), cancellationToken, patientGuid);

        public Task<PatientCompactOperationResultDto> SavePatientAsync(PatientCompactDto patientDto, CancellationToken cancellationToken) =>
            InvokeAsync<PatientCompactOperationResultDto>(nameof(SavePatientAsync), cancellationToken, patientDto);

        public Task DeletePatientPermanentlyAsync(int patientId, CancellationToken cancellationToken = default) =>
            InvokeAsync(nameof(DeletePatientPermanentlyAsync), cancellationToken, patientId);
    }
}
