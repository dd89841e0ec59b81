/*
 * Message announcing that a session's title changed, naming the sending client, the patient and
 * session by Guid, and the new title; all four values are fixed at construction.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    public class MediaSessionTitleChangedNotifcation
    {
        public MediaSessionTitleChangedNotifcation(string clientName, Guid patientGuid, Guid sessionGuid, string newSessionTitle)
        {
            ClientName = clientName;
            PatientGuid = patientGuid;
            SessionGuid = sessionGuid;
            NewSessionTitle = newSessionTitle;
        }

        public string ClientName { get; }
        public Guid PatientGuid { get; }
        public Guid SessionGuid { get; }
        public string NewSessionTitle { get; }
    }
}
