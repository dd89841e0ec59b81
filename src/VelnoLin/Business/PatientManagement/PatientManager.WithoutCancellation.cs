/*
 * Gives PatientManager overloads that take no cancellation token. Most of them forward to the
 * matching token-taking overload with CancellationToken.None, so callers cannot cancel those
 * calls. SavePatientAsync and the two compact-patient queries call the storage and compact data
 * services directly instead. Saving turns any impediments reported by storage into an
 * ImpedimentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// Represents a manager for patients.
    /// </summary>
    public sealed partial class PatientManager : IPatientManager
    {
        public async Task SavePatientAsync(PatientCompactDto dto)
        {
            // The storage service reports validation problems as impediments on the result object
            // instead of throwing.
            PatientCompactOperationResultDto operationResultDto = await _patientStorageService.SavePatientAsync(dto, CancellationToken.None).ConfigureAwait(false);
            IEnumerable<ImpedimentDto> impediments = operationResultDto.Impediments;
            // A null or empty impediment collection means the save succeeded. Otherwise each
            // ImpedimentDto is cast to Impediment and the whole set is thrown together.
            if ((impediments != null && impediments.Any()))
            {
                throw new ImpedimentException("Cannot save patient.", new ImpedimentSet(impediments.Select((ImpedimentDto i) => (Impediment)i).ToArray()));
            }
        }

        /// <summary>
        /// The query narrows the rows on the data side. Birth date and card ID are then matched in
        /// memory, so patientInfo.BirthDate must have a value.
        /// </summary>
        public async Task<IEnumerable<PatientCompactDto>> GetPatientsAsync(AndQueryList query, PatientInfo patientInfo)
        {
            // Range 0 to int.MaxValue asks for every matching row in one page. The Where filters
            // are lazy, so patientInfo is read only when the result is enumerated. Only the date
            // part of patientInfo.BirthDate is compared, so a birth date that includes a time of
            // day still matches a stored patient born that day.
            return (await _patientCompactDataService.GetPatientsAsync(0, int.MaxValue, query, CancellationToken.None).ConfigureAwait(false))
                .Where((PatientCompactDto patient) => patient.BirthDate == patientInfo.BirthDate.Value.Date)
                .Where((PatientCompactDto patient) => patient.CardId == patientInfo.CardId);
        }

        public async Task<IEnumerable<PatientCompactDto>> GetCompactPatientsAsync(QueryList query)
        {
            // Same full-range fetch as above, with no extra filtering of the returned rows.
            return await _patientCompactDataService.GetPatientsAsync(0, int.MaxValue, query, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<IPatientModel> TryGetPatientAsync(Guid patientGuid, bool allowDeleted = false)
        {
            // Forwards with CancellationToken.None, so once started the lookup cannot be cancelled
            // by the caller.
            return await TryGetPatientAsync(patientGuid, allowDeleted, CancellationToken.None);
        }

        /// <summary>
        /// Retrieves a patient asynchronously with the specified patient key and deletion flag.
        /// </summary>
        /// <param name="patientKey">The key of the patient to retrieve.</param>
        /// <param name="allowDeleted">A value indicating whether to include deleted patients in the result. Default is false.</param>
        /// <returns>The patient model if found; otherwise, null.</returns>
        public async Task<IPatientModel> TryGetPatientAsync(int patientKey, bool allowDeleted = false)
        {
            return await TryGetPatientAsync(patientKey, allowDeleted, CancellationToken.None);
        }

        /// <summary>
        /// deletedFlag is passed through unchanged to the token-taking overload, which decides what
        /// null means.
        /// </summary>
        public async Task<IEnumerable<IPatientModel>> GetAllPatientsAsync(bool? deletedFlag)
        {
            return await GetAllPatientsAsync(deletedFlag, CancellationToken.None);
        }

        public async Task<IEnumerable<Guid>> GetAllPatientGuidsAsync(bool? deletedFlag)
        {
            return await GetAllPatientGuidsAsync(deletedFlag, CancellationToken.None);
        }

        public async Task<IPatientModel> TryGetPatientByCardIdAsync(string cardId, bool allowDeleted = false)
        {
            return await TryGetPatientByCardIdAsync(cardId, allowDeleted, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// enforceMatchingCardId is passed through unchanged; the matching rules live in the
        /// token-taking overload.
        /// </summary>
        public async Task<IEnumerable<IPatientModel>> GetPatientsAsync(PatientInfo patientInfo, bool enforceMatchingCardId)
        {
            return await GetPatientsAsync(patientInfo, enforceMatchingCardId, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<IEnumerable<IPatientModel>> GetPatientsAsync(PatientImportInfo patientImportInfo)
        {
            return await GetPatientsAsync(patientImportInfo, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<IEnumerable<IPatientModel>> GetPatientsAsync(QueryList query)
        {
            return await GetPatientsAsync(query, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<int> GetPatientCountAsync(QueryList query)
        {
            // Uses the same query as GetPatientsAsync(QueryList) but returns only the count.
            return await GetPatientCountAsync(query, CancellationToken.None);
        }
    }
}
