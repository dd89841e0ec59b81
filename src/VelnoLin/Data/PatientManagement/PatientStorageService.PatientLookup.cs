using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;

namespace VelnoLin.Data.PatientManagement;

/// <summary>
/// Service for searching, fetching and storing Patient related data.
/// </summary>
public partial class PatientStorageService : IPatientStorageService
{
    /// <summary>
    /// Fetch a Patient by Guid.
    /// </summary>
    public async Task<PatientDto> GetPatientAsync(Guid patientGuid, CancellationToken cancellationToken)
    {
        // Only Key, LastName and PicturePath are projected, so the other members of the returned
        // PatientDto keep their defaults. SingleOrDefault yields null when no patient matches the
        // Guid, and it throws if more than one matches.
        // Returns null for an unknown Guid, so callers must check for it.
        return await _dbQueryProvider.QueryAsync<PatientDto, PatientDto>(queryable =>
            queryable.SingleOrDefaultAsync(pat => pat.Guid == patientGuid, pat => new PatientDto
            {
                Key = pat.Key,
                LastName = pat.LastName,
                PicturePath = pat.PicturePath
            }, cancellationToken), false).ConfigureAwait(false);
    }
}
