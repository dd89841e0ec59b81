/*
 * Notification that a media item's preview image changed, giving the media Guid, the new preview
 * file path and an optional patient Guid, all read-only.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    public class PreviewImageChangedNotification
    {
        public PreviewImageChangedNotification(Guid? patientGuid, Guid mediaGuid, string previewFilePath)
        {
            PatientGuid = patientGuid;
            MediaGuid = mediaGuid;
            PreviewFilePath = previewFilePath;
        }

        public Guid? PatientGuid { get; }
        public Guid MediaGuid { get; }
        public string PreviewFilePath { get; }
    }
}
