/*
 * Creates a new patient or updates an existing one from an edit model once the impediment check
 * passes. With a key, it loads the stored compact record and keeps a model of it as the prior
 * state. Without one, it starts a blank record stamped with the current time. Changed fields are
 * copied onto the record, and the attending doctor is saved through the user manager so its key
 * can be linked. The record is then stored, events are published, and the patient image is saved
 * last.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using PatientCreatedEvent = VelnoLin.Business.PatientManagement.Contracts.Events.PatientCreatedEvent;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// <see cref="IPatientManager"/>
    /// </summary>
    public sealed partial class PatientManager : IPatientManager 
    {
        /// <summary>
        /// <see cref="IPatientManager.TryCreateOrUpdateAsync"/>
        /// </summary>
        public async Task<IPatientModel> TryCreateOrUpdateAsync(IPatientEditModel editModel, CancellationToken cancellationToken)
        {
            // Validation runs before anything is loaded or written, and any impediment aborts the
            // whole call with an ImpedimentException.
            var impedimentSet = await CanCreateOrUpdateAsync(editModel, cancellationToken ).ConfigureAwait(false);
            if (impedimentSet.Any())
                throw new ImpedimentException(@"Cannot apply changes.", impedimentSet);

            IPatientModel? patientModel = default;
            PatientCompactDto dto;
            
            var key = editModel.Key;
            if (key.HasValue)
            {
                dto = await _patientCompactDataService.TryGetPatientAsync(key.Value, cancellationToken).ConfigureAwait(false);
                // The prior model is built from a clone, so the field assignments made to dto
                // below do not reach the model that the update event reports as the old state.
                patientModel = _patientModelFactory.GetModel(dto.Clone());
            }
            else
            {
                dto = new PatientCompactDto();
                dto.EntryDate = DateTime.Now;
            }

            // For an existing patient with no model change, nothing is stored for the patient and
            // no event is published. Only a new or changed attending doctor is persisted, and the
            // loaded record is returned.
            if (key.HasValue && !editModel.IsModelChanged)
            {
                var attendingDoctor = editModel.AttendingDoctor.Get();
                if (attendingDoctor != null && (!attendingDoctor.Key.HasValue || attendingDoctor.IsModelChanged))
                    await _userManager.CreateOrUpdateAsync(attendingDoctor, cancellationToken).ConfigureAwait(false);

                return _patientModelFactory.GetModel(dto);
            }

            // From here on, the doctor save, the patient save and the image save all receive
            // CancellationToken.None, so the caller's token no longer cancels them.
            cancellationToken = CancellationToken.None;
            
            editModel.FirstName.ApplyWhenChanged(n => dto.FirstName = n);
            editModel.LastName.ApplyWhenChanged(n => dto.LastName = n);
            editModel.BirthDate.ApplyWhenChanged(n => dto.BirthDate = n);
            editModel.EntryDate.ApplyWhenChanged(n => dto.EntryDate = n);
            editModel.CardId.ApplyWhenChanged(n => dto.CardId = n);
            editModel.BirthPlace.ApplyWhenChanged(n => dto.BirthPlace = n);
            editModel.InsuranceNumber.ApplyWhenChanged(n => dto.InsuranceNumber = n);
            editModel.IsCardIdExternal.ApplyWhenChanged(n => dto.IsCardIdExternal = n);
            editModel.Gender.ApplyWhenChanged(n => dto.Gender = n);
            editModel.LatestMediaDate.ApplyWhenChanged(n => dto.LatestMediaDate = n);
            // The doctor is created or updated before the patient is stored, so the patient record
            // can carry the resulting key in AttendingDoctorId.
            await editModel.AttendingDoctor.ApplyWhenChangedAsync(async a =>
            {
                var userModel = await _userManager.CreateOrUpdateAsync(a, cancellationToken).ConfigureAwait(false);
                dto.AttendingDoctorId = userModel.Key;
            }).ConfigureAwait(false);

            PatientCompactOperationResultDto operationResultDto;
            // Storing happens inside a NotificationScope created with Suppress, while the events
            // below are published explicitly afterwards.
            using (new NotificationScope(NotificationScopeSelection.Suppress))
            {
                operationResultDto = await _patientStorageService.SavePatientAsync(dto, cancellationToken).ConfigureAwait(false);
            }

            var impedimentsEnumerable = operationResultDto.Impediments;
            // Impediments reported by storage are cast to Impediment and thrown, in which case no
            // events are published and no image is saved.
            if (impedimentsEnumerable != null && impedimentsEnumerable.Any())
                throw new ImpedimentException(@"Cannot apply changes.", new ImpedimentSet(operationResultDto.Impediments.Select((Func<ImpedimentDto, Impediment>) (i => i)).ToArray()));
          
            var newModel = _patientModelFactory.GetModel(operationResultDto.ResultValue);
            
            // patientModel is null only when no key was given, which distinguishes creation from
            // update. The update event carries both the new model and the prior one.
            if (patientModel == null)
                _eventAggregator.GetEvent<PatientCreatedEvent>().Publish(new PatientCreatedEventArgs(newModel.Guid, newModel, VelnoLin.Tools.Extensions.Events.SelectiveEventTrigger.Manual));
            else
                _eventAggregator.GetEvent<PatientUpdatedEvent>().Publish(new PatientUpdatedEventArgs(newModel.Guid, newModel, patientModel, VelnoLin.Tools.Extensions.Events.SelectiveEventTrigger.Manual));
            _eventAggregator.GetEvent<PatientSavedEvent>().Publish(newModel);

            // The image is saved after the patient, so a new patient already has the Guid it
            // needs.
            await editModel.PatientImage.ApplyWhenChangedAsync(n => SavePatientImageAsync(newModel.Guid, n, cancellationToken)).ConfigureAwait(false);

            return newModel;
        }
    }
}
