/*
 * Payload for a removed patient, matched to listeners by Guid, whose removed model is loaded only
 * when RemovedModel is first read.
 */
using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientRemovedEventArgs : ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;
        private readonly Lazy<IPatientModel> _removedModel;

        public IPatientModel RemovedModel => _removedModel.Value;

        public Guid PatientGuid { get; }

        /// <summary>
        /// Only a Lazy is accepted here, so a caller with a loaded model wraps it itself.
        /// </summary>
        public PatientRemovedEventArgs(Guid patientGuid, Lazy<IPatientModel> removedModel, SelectiveEventTrigger eventTrigger)
        {
            PatientGuid = patientGuid;
            _removedModel = removedModel;
            _eventTrigger = eventTrigger;
        }

        /// <summary>
        /// Never null: true only for an equal Guid.
        /// </summary>
        bool? ISelectiveEventPayload.IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid == patientGuid;
        }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;
    }
}
