/*
 * Restores a soft-deleted patient and its cascade by checking impediments, taking a cascaded write
 * lock, restoring through storage, rebuilding the model and publishing an update event.
 * Impediments found before or during the restore both surface as an ImpedimentException.
 */
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.PatientManagement.Internal;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.Notifications.Dto.V1;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement;

public sealed partial class PatientManager : IPatientManager
{
    public async Task<IPatientModel> UndeletePatientAsync(IPatientModel patient, CancellationToken cancellationToken)
    {
        // Checked before locking, so a patient that cannot be restored fails without waiting on
        // the lock.
        if (!CanUndelete(patient, out var impediments))
            throw new ImpedimentException("Cannot un-delete patient.", impediments);

        // The patient and everything under it stay write-locked until the event has
        // been published, so listeners never see a half-restored cascade.
        using (await AcquireCascadedExclusiveLockAsync(((IDtoAccess<PatientCompactDto>)patient).Dto, LockLevel.Write, cancellationToken)
                   .ConfigureAwait(false))
        using (var notificationScope = new NotificationScope(NotificationScopeSelection.Operation))
        {
            // The storage result is checked again because the restore itself can report
            // impediments.
            var operationResult = await _patientStorageService.SoftRestorePatientCascadeAsync(patient.Guid, cancellationToken)
                .ConfigureAwait(false);

            // A null impediment list counts as none, and each entry is cast to Impediment to build
            // the set.
            if (operationResult.Impediments?.Any() ?? false)
                throw new ImpedimentException("Cannot un-delete patient.",
                    new ImpedimentSet(operationResult.Impediments.Select(i => (Impediment)i).ToArray()));

            var updatedPatient = _patientModelFactory.GetModel(operationResult.ResultValue);

            // Listeners receive the original instance alongside the rebuilt one, with the trigger
            // marked Manual.
            _eventAggregator.GetEvent<PatientUpdatedEvent>().Publish(new PatientUpdatedEventArgs(patient.Guid,
                updatedPatient, patient, SelectiveEventTrigger.Manual));

            // The caller gets the rebuilt model, not the argument passed in.
            return updatedPatient;
        }
    }
}

