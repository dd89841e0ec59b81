/*
 * Defines the events raised when findings are created, modified or deleted, plus an event raised
 * when diagnosis changes are saved. The three finding events are selective events, each carrying
 * its own subclass of FindingEventArgument; the saved event carries an IFindingModel directly. The
 * shared argument bundles the finding DTO, optional patient and tracking guids and the trigger. It
 * implements ISelectiveEventPayload explicitly, so patient matching and the trigger are reachable
 * only through that interface.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Events;
using System;

namespace VelnoLin.Business.FindingManagement.Contracts
{
    public class FindingEvents
    {
        public class FindingCreatedEvent : SelectiveEvent<FindingCreatedEventArgument> { }

        public class FindingModifiedEvent : SelectiveEvent<FindingModifiedEventArgument> { }

        public class FindingDeletedEvent : SelectiveEvent<FindingDeletedEventArgument> { }

        public class DiagnosisChangesSavedEvent : FenterixEvent<IFindingModel> { }

        public class FindingEventArgument : ISelectiveEventPayload
        {
            /// <summary>
            /// Kept private because the trigger is exposed only through the explicit interface
            /// property below.
            /// </summary>
            private SelectiveEventTrigger _eventTrigger;

            public FindingEventArgument(FindingDto dto, Guid? patientGuid, Guid? trackingID, SelectiveEventTrigger eventTrigger)
            {
                Dto = dto;
                TrackingGuid = trackingID;
                PatientGuid = patientGuid;
                _eventTrigger = eventTrigger;
            }

            public FindingDto Dto { get; }
            public Guid? PatientGuid { get; }
            public Guid? TrackingGuid { get; }

            /// <summary>
            /// Although the return type is nullable, this never returns null: with no PatientGuid
            /// the result is false, so a finding without a patient matches no patient at all.
            /// </summary>
            bool? ISelectiveEventPayload.IsPatientRelated(Guid patientGuid)
            {
                return PatientGuid != null && PatientGuid.Value.Equals(patientGuid);
            }

            SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;
        }

        /// <summary>
        /// The subclasses add no members; each exists so the create, modify and delete events get
        /// distinct argument types.
        /// </summary>
        public class FindingCreatedEventArgument : FindingEventArgument
        {
            public FindingCreatedEventArgument(FindingDto dto, Guid? patientGuid, Guid? trackingID, SelectiveEventTrigger isExplicitlyTriggered) : base(dto, patientGuid, trackingID, isExplicitlyTriggered)
            {
            }
        }

        public class FindingModifiedEventArgument : FindingEventArgument
        {
            public FindingModifiedEventArgument(FindingDto dto, Guid? patientGuid, Guid? trackingID, SelectiveEventTrigger isExplicitlyTriggered) : base(dto, patientGuid, trackingID, isExplicitlyTriggered)
            {
            }
        }

        public class FindingDeletedEventArgument : FindingEventArgument
        {
            public FindingDeletedEventArgument(FindingDto dto, Guid? patientGuid, Guid? trackingID, SelectiveEventTrigger isExplicitlyTriggered) : base(dto, patientGuid, trackingID, isExplicitlyTriggered)
            {
            }
        }
    }
}
