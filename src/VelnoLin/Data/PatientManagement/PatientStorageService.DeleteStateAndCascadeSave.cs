/*
 * Saves a compact patient record after checking it, and lets a patient's deletion state be
 * prolonged or revoked. The save validates the record, rejects a duplicate identity, then inserts
 * or updates it in a transaction scope. After the write it publishes a create or update
 * notification that carries the record before and after the change. A failed check comes back as a
 * result with no patient and the impediment identifiers. The two deletion-state methods differ
 * only in the flag they pass to a shared cascade method.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Data.Notifications.Dto.V1.Patients;
using PatientNotification = VelnoLin.Data.Notifications.Dto.V1.Patients.PatientNotification;

namespace VelnoLin.Data.PatientManagement
{
    public partial class PatientStorageService : IPatientStorageService
    {
        /// <summary>
        /// Passes true to the shared cascade; the revoke method below passes false.
        /// </summary>
        public async Task<PatientCompactOperationResultDto> ProlongPatientDeleteStateAsync(Guid patientGuid,
            CancellationToken cancellationToken) =>
            await ModifyPatientDeletionStateCascadeAsync(patientGuid, true, cancellationToken).ConfigureAwait(false);

        public async Task<PatientCompactOperationResultDto> RevokePatientDeleteStateAsync(Guid patientGuid,
            CancellationToken cancellationToken) =>
            await ModifyPatientDeletionStateCascadeAsync(patientGuid, false, cancellationToken).ConfigureAwait(false);

        public async Task<PatientCompactOperationResultDto> SavePatientAsyncCascade(PatientCompactDto patientDto,
            CancellationToken cancellationToken)
        {
            // The impediments are materialized once, so the emptiness check and the identifier
            // projection work on the same array.
            var impedimentsEnumerable = PatientCompactValidator.Validate(patientDto).ToArray();
            if (impedimentsEnumerable.Any())
                return new PatientCompactOperationResultDto(null, impedimentsEnumerable.Select(impediment => impediment.Identifier).ToArray());

            // The duplicate check runs only after validation has passed and before anything is
            // written, so a clash leaves the store untouched.
            var doesOtherPatientWithSameNameExist = await _dbQueryProvider
                .QueryAsync<PatientCompactDto, bool>(queryable => queryable.AnyAsync(
                    PatientCompactValidator.GetDoesOtherPatientWithSameIdentityExistExpression(patientDto), cancellationToken), false).ConfigureAwait(false);
            if (doesOtherPatientWithSameNameExist)
                return new PatientCompactOperationResultDto(null, BasicPatientManagementImpediments.PatientDuplicated.Identifier);

            // Both locals are set by the update callback and read by the publish callback, so the
            // notification depends on the update callback having run first.
            var wasExistingPatient = false;
            PatientCompactDto oldPatient = null;
            var persistedPatient = await _dbEntityScopedManipulator.InsertOrUpdateInTransactionScopeAsync(patientDto,
                    existingPatient =>
                    {
                        // A new patient is handed over as the record itself, still without a key; this
                        // flag picks Create or Update for the notification published after the write.
                        wasExistingPatient = !existingPatient.IsNew;
                        // The stored record is copied before it takes the given values: the notification tells the copy
                        // as the patient before the change.
                        if (wasExistingPatient) oldPatient = (PatientCompactDto)ObjectExtensions.DeepClone(existingPatient);
                        // A new patient is passed as null, so the updater sees no earlier record
                        // to compare with.
                        PatientModifiedUpdater.UpdatePatientModifiedIfNecessary(wasExistingPatient ? existingPatient : null, patientDto);
                        return Task.CompletedTask;
                    },
                    // The saved record comes first.
                    (persistedPatient, _) =>
                        _notificationSink.PublishNotificationAsync(new PublishCrudNotificationRequest(
                                new PatientNotification(oldPatient, persistedPatient),
                                wasExistingPatient ? CrudCategory.Update : CrudCategory.Create,
                                persistedPatient.Guid), cancellationToken),
                    cancellationToken)
                .ConfigureAwait(false);

            // On success the impediment list is an empty array rather than null.
            return new PatientCompactOperationResultDto(persistedPatient, Array.Empty<string>());
        }
    }
}
