using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents
{
    /// <summary>
    /// Media session events; raised on this station and, through the media event bridge, on the
    /// others.
    /// </summary>
    public class SessionEvents
    {
        /// <summary>
        /// A media session was saved, renamed as a copy or deleted.
        /// </summary>
        public class MediaSessionPersistanceChangedEvent : SelectiveEvent<SessionPersistanceChangedArgs>
        {
        }

        /// <summary>
        /// The title of a media session changed.
        /// </summary>
        public class MediaSessionTitleChangedEvent : SelectiveEvent<SessionTitleChangedArgs>
        {
        }
    }

    /// <summary>
    /// Event args for a change of the stored media sessions of a patient.
    /// </summary>
    public class SessionPersistanceChangedArgs : SessionEventArgs, ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;

        /// <summary>
        /// Raised on this station itself.
        /// </summary>
        public SessionPersistanceChangedArgs(Guid patientGuid, Guid sessionGuid, string sendingStationName)
            : this(patientGuid, sessionGuid, sendingStationName, false, SelectiveEventTrigger.Manual)
        {
        }

        public SessionPersistanceChangedArgs(Guid patientGuid, Guid sessionGuid, string sendingStationName, bool affectsAvailableFunctionality, SelectiveEventTrigger eventTrigger)
            : base(patientGuid, sessionGuid, sendingStationName)
        {
            AffectsAvailableFunctionality = affectsAvailableFunctionality;
            _eventTrigger = eventTrigger;
        }

        public bool AffectsAvailableFunctionality { get; }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;

        public bool? IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid == patientGuid;
        }
    }
}
