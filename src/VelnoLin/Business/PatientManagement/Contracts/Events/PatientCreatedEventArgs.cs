/*
 * Payload for a created patient that answers the selective event's patient filter by Guid and
 * exposes the new model, loaded on first read of CreatedModel.
 */
using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientCreatedEventArgs : ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;
        private readonly Lazy<IPatientModel> _createdModel;

        public IPatientModel CreatedModel => _createdModel.Value;

        public Guid PatientGuid { get; }

        public PatientCreatedEventArgs(Guid patientGuid, Lazy<IPatientModel> createdModel, SelectiveEventTrigger eventTrigger)
        {
            PatientGuid = patientGuid;
            _createdModel = createdModel;
            _eventTrigger = eventTrigger;
        }

        /// <summary>
        /// Wraps an already loaded model in a Lazy that just returns it, so both constructors feed
        /// CreatedModel the same way.
        /// </summary>
        public PatientCreatedEventArgs(Guid patientGuid, IPatientModel createdModel, SelectiveEventTrigger eventTrigger)
        {
            PatientGuid = patientGuid;
            _createdModel = new Lazy<IPatientModel>(() => createdModel);
            _eventTrigger = eventTrigger;
        }

        /// <summary>
        /// Never returns null: true only for the same Guid, false otherwise.
        /// </summary>
        bool? ISelectiveEventPayload.IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid == patientGuid;
        }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;
    }
}
