/*
 * Notification naming the root media that was insourced and the patient it belongs to; both Guids
 * are fixed at construction.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    public class MediaInsourcedNotification
    {
        public MediaInsourcedNotification(Guid rootMedia, Guid patientGuid)
        {
            RootMedia = rootMedia;
            PatientGuid = patientGuid;
        }

        public Guid RootMedia { get; }
        public Guid PatientGuid { get; private set; }
    }
}
