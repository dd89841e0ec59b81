/*
 * Reads patients through the compact data service and turns each record into a patient model with
 * the model factory. The integer-key and Guid lookups follow the same rule: a missing record, or a
 * deleted record when deleted ones are not allowed, comes back as null. The list methods build an
 * AND query that filters on IsDeleted only when a flag is given, and they return their results as
 * arrays.
 */
namespace VelnoLin.Business.PatientManagement
{
    using VelnoLin.Business.PatientManagement.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using global::VelnoLin.Data.PatientManagement.Contracts;
    using global::VelnoLin.Tools.Extensions.Query;
    using global::VelnoLin.Tools.Extensions.Query.Contracts;
    using global::VelnoLin.Data.Dto;

    public sealed partial class PatientManager : IPatientManager
    {
        public async Task<IPatientModel?> TryGetPatientAsync(int patientKey, bool allowDeleted, CancellationToken cancellationToken = default)
        {
            var patient = await _patientCompactDataService.TryGetPatientAsync(patientKey, CancellationToken.None).ConfigureAwait(false);

            if (patient == null)
            {
                return default;
            }

            // Deleted records stay hidden unless the caller opts in, so with allowDeleted true a
            // deleted patient is returned as a model like any other.
            if (patient.IsDeleted && !allowDeleted)
            {
                return default;
            }

            return _patientModelFactory.GetModel(patient);
        }

        public async Task<IPatientModel?> TryGetPatientAsync(Guid patientGuid, bool allowDeleted, CancellationToken cancellationToken = default)
        {
            var patient = await _patientCompactDataService.TryGetPatientAsync(patientGuid, CancellationToken.None).ConfigureAwait(false);

            if (patient == null)
            {
                return default;
            }

            // ReSharper disable once MergeIntoLogicalPattern
            if (patient.IsDeleted && !allowDeleted)
            {
                return default;
            }

            return _patientModelFactory.GetModel(patient);
        }

        public async Task<IEnumerable<IPatientModel>> GetAllPatientsAsync(bool? deletedFlag, CancellationToken cancellationToken = default)
        {
            // With no entries added the query sets no condition, so a null deletedFlag lists
            // patients whether deleted or not, while true or false keeps only the matching
            // records.
            var query = new AndQueryList();

            if (deletedFlag != null)
            {
                query.AddQueryEntry("IsDeleted", deletedFlag, QueryOperator.Eq);
            }

            var patients = await _patientCompactDataService.GetPatientsAsync(0, int.MaxValue, query, cancellationToken).ConfigureAwait(false);

            // ToArray runs the mapping once, so the caller gets a finished array rather than a
            // lazy sequence that would call the factory again on each enumeration.
            return patients.Select(_patientModelFactory.GetModel).ToArray();
        }

        public async Task<IEnumerable<Guid>> GetAllPatientGuidsAsync(bool? deletedFlag, CancellationToken cancellationToken = default)
        {
            // The query is built the same way as in GetAllPatientsAsync, so both list methods
            // select the same patients for a given flag.
            var query = new AndQueryList();

            if (deletedFlag != null)
            {
                query.AddQueryEntry("IsDeleted", deletedFlag, QueryOperator.Eq);
            }

            var patients = await _patientCompactDataService.GetPatientsAsync(0, int.MaxValue, query, cancellationToken).ConfigureAwait(false);

            // Each patient yields its Guid, the one the Guid overload of TryGetPatientAsync looks up.
            return patients.Select(p => p.Guid).ToArray();
        }
    }
}
