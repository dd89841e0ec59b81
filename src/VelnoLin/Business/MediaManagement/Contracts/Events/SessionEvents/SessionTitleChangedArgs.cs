using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents
{
    /// <summary>
    /// Event args for session events including patient guid, session guid and sending station name.
    /// </summary>
    public class SessionEventArgs
    {
        /// <summary>
        /// The station name tells which client sent the event.
        /// </summary>
        public SessionEventArgs(Guid patientGuid, Guid sessionGuid, string sendingStationName)
        {
            PatientGuid = patientGuid;
            SessionGuid = sessionGuid;
            SendingStationName = sendingStationName;
        }

        public Guid PatientGuid { get; private set; }

        public Guid SessionGuid { get; private set; }

        public string SendingStationName { get; private set; }
    }

    /// <summary>
    /// Event args for the event including session guid and new title and sending station name.
    /// </summary>
    public class SessionTitleChangedArgs : SessionEventArgs, ISelectiveEventPayload
    {
        public SessionTitleChangedArgs(Guid patientGuid, Guid sessionGuid, string sendingStationName, string newTitle, SelectiveEventTrigger eventTrigger) : base(patientGuid, sessionGuid, sendingStationName)
        {
            NewSessionTitle = newTitle;
            _eventTrigger = eventTrigger;
        }

        public string NewSessionTitle { get; }

        /// <summary>
        /// Implemented explicitly, so the trigger can be read only through ISelectiveEventPayload.
        /// </summary>
        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;
        private SelectiveEventTrigger _eventTrigger;

        /// <summary>
        /// Never returns null, even though the return type allows it. It is true only for an exact
        /// patient Guid match.
        /// </summary>
        public bool? IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid == patientGuid;
        }
    }
}
