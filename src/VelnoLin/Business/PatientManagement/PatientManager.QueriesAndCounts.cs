using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// Manage the patients.
    /// </summary>
    public sealed partial class PatientManager : IPatientManager
    {

        /// <summary>
        /// Get the list of patient models with every patients based on the given query
        /// </summary>
        /// <param name="query">The query used to filter patients</param>
        /// <returns>IEnumerable of <see cref="IPatientModel"/></returns>
        public async Task<IEnumerable<IPatientModel>> GetPatientsAsync(QueryList query, CancellationToken cancellationToken = default)
        {
            // Offset 0 with Int32.MaxValue as the page size returns every matching patient in one
            // call, so the result size is bounded only by the query.
            var patients = await _patientCompactDataService.GetPatientsAsync(0, Int32.MaxValue, query, CancellationToken.None).ConfigureAwait(false);
            // ToArray materialises the models now, so callers don't re-run the factory on each
            // enumeration.
            return patients.Select(_patientModelFactory.GetModel).ToArray();
        }

        /// <summary>
        /// Get the list of patient models matching the given import information
        /// </summary>
        /// <param name="patientImportInfo"><see cref="PatientImportInfo"/></param>
        /// <returns>IEnumerable of <see cref="IPatientModel"/></returns>
        public async Task<IEnumerable<IPatientModel>> GetPatientsAsync(PatientImportInfo patientImportInfo, CancellationToken cancellationToken = default)
        {
            // The import details are turned into the same QueryList form used by
            // GetPatientsAsync(QueryList), so both lists share the data service's filtering.
            var query = CreateQuery(patientImportInfo);

            // No cancellation and no paging, as in GetPatientsAsync(QueryList): all matches are loaded.
            var patients = await _patientCompactDataService.GetPatientsAsync(0, Int32.MaxValue, query, CancellationToken.None).ConfigureAwait(false);

            return patients.Select(_patientModelFactory.GetModel).ToArray();
        }

        /// <summary>
        /// Get a count of patients based on the given <see cref="QueryList"/>
        /// </summary>
        /// <param name="query">the query filters patients</param>
        /// <returns>the patient count</returns>
        public async Task<int> GetPatientCountAsync(QueryList query, CancellationToken cancellationToken = default)
        {
            // This counts with the same query as the list methods, so for an unchanged query it
            // matches their result length.
            return await _patientCompactDataService.GetPatientCountAsync(query, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the number of the patient model's media
        /// </summary>
        /// <param name="patientModel">The patient model which has the media</param>
        /// <param name="includeDeleted">indicate whether deleted media should be taken into account or not.</param>
        /// <returns>The number of media</returns>
        /// <exception cref="FenterixReadException">Thrown when <see cref="IMediaQueryDataService.GetMediaCountByPatientKey"/> throws an exception.</exception>
        public int GetPatientMediaCount(IPatientModel patientModel, bool includeDeleted)
        {
            try
            {
                // The last argument false counts all media; GetPatientDisplayableMediaCount passes
                // true to count only displayable media.
                return _mediaQueryDataService.GetMediaCountByPatientKey(patientModel.Key, includeDeleted, false);
            }
            catch(Exception e) 
            { 
                // The error is logged here because callers only receive the wrapped read
                // exception.
                _logger.Error(e);
                // Any failure, whatever its type, becomes an FenterixReadException that keeps the cause
                // as its inner exception and names the patient by Guid.
                throw new FenterixReadException($"An error occurred while getting the number of media of the patient with Guid={patientModel.Guid}", e);
            }
        }

        /// <summary>
        /// Get the number of the patient model's displayable media
        /// </summary>
        /// <param name="patientModel">The patient model which has the media</param>
        /// <param name="includeDeleted">indicate whether deleted media should be taken into account or not.</param>
        /// <returns>The number of displayable media</returns>
        /// <exception cref="FenterixReadException">Thrown when <see cref="IMediaQueryDataService.GetMediaCountByPatientKey"/> throws an exception.</exception>
        public int GetPatientDisplayableMediaCount(IPatientModel patientModel, bool includeDeleted)
        {
            try
            {
                // The argument true limits the count to displayable media; includeDeleted still
                // decides whether deleted items are counted.
                return _mediaQueryDataService.GetMediaCountByPatientKey(patientModel.Key, includeDeleted, true);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw new FenterixReadException($"An error occurred while getting the number of media of the patient with Guid={patientModel.Guid}", e);
            }
        }
    }
}
