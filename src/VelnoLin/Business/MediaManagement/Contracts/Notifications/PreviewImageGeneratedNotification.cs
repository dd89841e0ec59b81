/*
 * Announces that a preview image was generated, carrying the media Guid, the preview file path and
 * a patient Guid that may be null.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    public class PreviewImageGeneratedNotification
    {
        public PreviewImageGeneratedNotification(Guid? patientGuid, Guid mediaGuid, string previewFilePath)
        {
            PatientGuid = patientGuid;
            MediaGuid = mediaGuid;
            PreviewFilePath = previewFilePath;
        }

        public Guid? PatientGuid { get; private set; }
        public Guid MediaGuid { get; private set; }
        public string PreviewFilePath { get; private set; }
    }
}
