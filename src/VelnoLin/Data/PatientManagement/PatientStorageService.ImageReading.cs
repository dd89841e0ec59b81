/*
 * Reads a patient's stored picture. One method projects only the patient's picture path by Guid,
 * and the other obtains a path and loads the picture's content as a stream from the chunk
 * repository. A blank path yields null instead of an error.
 */
namespace VelnoLin.Data.PatientManagement
{
    using VelnoLin.Data.Dto;
    using VelnoLin.Data.Dto.Base;
    using VelnoLin.Data.Management.Contracts;
    using VelnoLin.Data.Notifications.Dto.V1;
    using VelnoLin.Data.PatientManagement.Contracts;
    using VelnoLin.Data.Services.Contracts;
    using VelnoLin.Infrastructure.Core;
    using VelnoLin.Services.Notifications.Contract;
    using VelnoLin.Tools.Exceptions;
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using static VelnoLin.Data.Management.IQueryableAsyncExtensions;

    public partial class PatientStorageService : IPatientStorageService
    {
        /// <inheritdoc />
        public async Task<PatientImagePathInfoDto> GetPatientImagePathInfoAsync(Guid patientGuid, CancellationToken cancellationToken = default)
        {
            // The projection fetches just the picture path column rather than the whole patient
            // record.
            var patientImagePathInfo = await _dbQueryProvider.QueryAsync<PatientDto, PatientImagePathInfoDto>(queryable =>
                queryable.SingleOrDefaultAsync(pat => pat.Guid == patientGuid, pat => new PatientImagePathInfoDto { Path = pat.PicturePath }, cancellationToken), false).ConfigureAwait(false);

            // A null result means no patient matched, which is reported as an error, unlike a
            // patient without a picture.
            if (patientImagePathInfo is null)
                throw new FenterixElementNotFoundException($"The patient with Guid='{patientGuid}' was not found.");

            // A path such as "   " counts as no picture, so callers get null rather than an
            // unusable path.
            return string.IsNullOrWhiteSpace(patientImagePathInfo.Path) 
                ? null
                : patientImagePathInfo;
        }

        /// <inheritdoc />
        public async Task<Stream> GetPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken = default)
        {
            // The returned info may be null, which the null-conditional check below absorbs.
            var patientImagePathInfo = await TryGetPatientImagePathAsync(patientGuid, cancellationToken).ConfigureAwait(false);
            
            // Only a non-blank path reaches the repository, and otherwise the caller receives a
            // null stream.
            return string.IsNullOrWhiteSpace(patientImagePathInfo?.Path)
                ? await Task.FromResult<Stream>(null)
                : await _chunkRepository.LoadChunkAsync(patientImagePathInfo.Path, cancellationToken).ConfigureAwait(false);
        }
    }
}
