/*
 * Notification of a hide action on a set of media for one patient, tagged with a client name.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    public sealed class HideMediaNotification
    {
        public HideMediaNotification(IEnumerable<Guid> mediaList, Guid affectedPatientGuid, HideMediaAction action, string clientName)
        {
            ClientName = clientName;
            // Copied into a new list so the caller's sequence is enumerated once and later changes
            // to it are not seen; null throws.
            MediaList = new List<Guid>(mediaList);
            PatientGuid = affectedPatientGuid;
            Action = action;
        }

        public string ClientName { get; }
        public IEnumerable<Guid> MediaList { get; }
        public HideMediaAction Action { get; }
        public Guid PatientGuid { get; set; }
    }
}
