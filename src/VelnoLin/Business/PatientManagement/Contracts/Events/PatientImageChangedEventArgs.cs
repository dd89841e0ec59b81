/*
 * Signals that a patient's image changed, carrying only the Guid and trigger; receivers needing
 * the image can fetch it through IPatientManager.TryGetPatientImage.
 */
using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientImageChangedEventArgs : ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;

        public Guid PatientGuid { get; }

        public PatientImageChangedEventArgs(Guid patientGuid, SelectiveEventTrigger eventTrigger)
        {
            PatientGuid = patientGuid;
            _eventTrigger = eventTrigger;
        }

        /// <summary>
        /// Matches by Guid alone and never yields null.
        /// </summary>
        bool? ISelectiveEventPayload.IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid == patientGuid;
        }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;
    }
}
