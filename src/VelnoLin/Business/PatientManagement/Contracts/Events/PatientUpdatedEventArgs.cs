/*
 * Payload for an updated patient, matched to listeners by Guid, holding the new and old models
 * behind Lazy wrappers so loading waits for first access.
 */
using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientUpdatedEventArgs : ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;
        private readonly Lazy<IPatientModel> _newModel;
        private readonly Lazy<IPatientModel> _oldModel;

        public IPatientModel NewModel => _newModel.Value;

        public IPatientModel OldModel => _oldModel.Value;

        public Guid PatientGuid { get; }

        /// <summary>
        /// Both constructors take the new model before the old one; swapping the arguments silently
        /// reverses the reported change.
        /// </summary>
        public PatientUpdatedEventArgs(Guid patientGuid, Lazy<IPatientModel> newModel, Lazy<IPatientModel> oldModel, SelectiveEventTrigger eventTrigger)
        {
            PatientGuid = patientGuid;
            _newModel = newModel;
            _oldModel = oldModel;
            _eventTrigger = eventTrigger;
        }

        /// <summary>
        /// Eager variant: each model is wrapped in a Lazy that returns it unchanged.
        /// </summary>
        public PatientUpdatedEventArgs(Guid patientGuid, IPatientModel newModel, IPatientModel oldModel, SelectiveEventTrigger eventTrigger)
        {
            PatientGuid = patientGuid;
            _newModel = new Lazy<IPatientModel>(() => newModel);
            _oldModel = new Lazy<IPatientModel>(() => oldModel);
            _eventTrigger = eventTrigger;
        }

        /// <summary>
        /// Returns true or false by Guid, never null.
        /// </summary>
        bool? ISelectiveEventPayload.IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid == patientGuid;
        }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;
    }
}
