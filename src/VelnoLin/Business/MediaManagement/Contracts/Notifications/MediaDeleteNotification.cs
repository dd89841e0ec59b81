/*
 * Notification of a delete action on a set of media belonging to one affected patient.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    public class MediaDeleteNotification
    {
        public MediaDeleteNotification(IEnumerable<Guid> mediaList, Guid affectedPatientGuid, MediaDeleteAction action)
        {
            // The given sequence is copied once into a list, so the notification keeps a fixed
            // snapshot.
            MediaList = new List<Guid>(mediaList);
            AffectedPatientGuid = affectedPatientGuid;
            Action = action;
        }

        public IEnumerable<Guid> MediaList { get; }
        public Guid AffectedPatientGuid { get; }
        public MediaDeleteAction Action { get; }
    }
}
