/*
 * Soft-deletes a patient and its related data under exclusive locks, then announces the change.
 * The delete first checks impediments locally, then locks the patient and its related assets, and
 * calls the storage service inside a patient notification scope. Impediments reported by storage
 * also abort the delete. Locks are released before the result is turned into a model and published
 * as an update event.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.PatientManagement.Internal;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Helpers;

namespace VelnoLin.Business.PatientManagement
{
    public sealed partial class PatientManager : IPatientManager
    {
        public async Task<IPatientModel> DeletePatientAsync(IPatientModel patient, CancellationToken cancellationToken = default)
        {
            if (!CanDelete(patient, out var impediments))
                throw new ImpedimentException("Cannot delete patient.", impediments);

            // The model must also expose its DTO through this interface, otherwise the cast throws
            // InvalidCastException.
            var patientOperation = (IDtoAccess<PatientCompactDto>)patient;

            PatientCompactOperationResultDto result;
            // Both using blocks end right after the storage call, so locks and the notification
            // scope are released before the checks and event below.
            using (await AcquireCascadedExclusiveLockAsync(patientOperation.Dto, LockLevel.Write, cancellationToken).ConfigureAwait(false))
            using (new NotificationScope(NotificationScopeSelection.PatientNotifications))
            {
                result = await _patientStorageService
                    .SoftDeletePatientCascadeAsync(patient.Guid, cancellationToken)
                    .ConfigureAwait(false);
            }

            // A null impediment list counts as none; any returned impediment turns the whole
            // delete into an exception.
            if (result.Impediments?.Any() == true) throw new ImpedimentException("Cannot delete patient.", new ImpedimentSet(result.Impediments.Select(i => (Impediment)i).ToArray()));

            var deletedPatient = _patientModelFactory.GetModel(result.ResultValue);

            // The event carries the deleted model alongside the original one.
            _eventAggregator.GetEvent<PatientUpdatedEvent>()
                .Publish(new PatientUpdatedEventArgs(patient.Guid, deletedPatient, patient, SelectiveEventTrigger.Manual));

            return deletedPatient;
        }

        public async Task<IDisposable> AcquireCascadedExclusiveLockAsync(PatientCompactDto dto, LockLevel lockLevel, CancellationToken cancellationToken)
        {
            // The patient lock is taken first, then related assets are looked up and locked.
            var patientLock = await _locker.AcquireAsync(new LockRequest(dto.Guid, lockLevel, LockType.Patient, null), cancellationToken).ConfigureAwait(false);

            var assets = await AcquireAssetLocksAsync(dto, await GetRelatedAssetsAsync(dto, cancellationToken).ConfigureAwait(false), LockLevel.Write, cancellationToken).ConfigureAwait(false);

            return new PatientLocks(patientLock, assets);
        }

        /// <summary>
        /// Combines both locks so one using block frees them together.
        /// </summary>
        private sealed class PatientLocks(ILockContainer patientLock, ILockContainer assetsLock) : IDisposable
        {
            public void Dispose()
            {
                // The patient lock is released before the asset locks.
                patientLock.Dispose();
                assetsLock.Dispose();
            }
        }
    }
}
